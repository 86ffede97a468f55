using Dorrevia.Toolbox.Util.ComponentModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Actions
{
    /// <summary>
    /// Specifies what value to log and what memory to log the value to
    /// </summary>
    public sealed class ActionLogValue : AdvancedCamAction
    {
        /// <summary>
        /// ActionLogValue Constructor
        /// </summary>
        /// <param name="actionId"></param>
        public ActionLogValue(ushort actionId) : base(AdvancedCamActionType.LogValue, actionId, new Parameters())
        {
        }

        /// <summary>
        /// Parameters class for LogValue action.
        /// </summary>
        public class Parameters : AdvancedCamParameters
        {
            /// <summary>
            /// Index and Subindex are kept in this ODMultiplexer and not in fields of their own; it
            /// is constructed with the same 0x2000 that ResetToDefault uses as the default index.
            /// </summary>
            private ODMultiplexer m_odMux = new ODMultiplexer(0x2000);
            /// <summary>
            /// Starts at 0, which the Memory setter refuses, until ResetToDefault sets it to 1.
            /// </summary>
            private byte m_memory;

            #region Public Interface

            /// <summary>
            /// Index: Index of value to be logged
            /// </summary>
            [PropertyOrder(1)]
            [Description("Index of the parameter to be logged")]
            [TypeConverter(typeof(IntToHexTypeConverter<ushort>))]
            public ushort Index
            {
                get { return m_odMux.Index; }
                // Index and Subindex are passed to the multiplexer unchecked here; the
                // IntToHexTypeConverter attribute only changes how they are shown and entered.
                set { m_odMux.Index = value; }
            }

            /// <summary>
            /// Subindex: Subindex the value that is to be to logged
            /// </summary>
            [PropertyOrder(2)]
            [Description("Subindex of the parameter to be logged")]
            [TypeConverter(typeof(IntToHexTypeConverter<byte>))]
            public byte Subindex
            {
                get { return m_odMux.Subindex; }
                set { m_odMux.Subindex = value; }
            }

            /// <summary>
            /// Memory: Memory cell to which value shuold be stored
            /// </summary>
            [PropertyOrder(3)]
            [Description("Memory cell the parameter should be logged to")]
            public byte Memory
            {
                get { return m_memory; }
                set
                {
                    // Memory cells are numbered from 1 to 16; 0 and values above 16 throw.
                    if (value < 1 || value > 16)
                    {
                        throw new ArgumentException("The memory cell must be between 1 and 16.");
                    }

                    m_memory = value;
                }
            }

            /// <summary>
            /// Names of the parameters.
            /// </summary>
            public override IEnumerable<string> Names
            {
                get
                {
                    yield return "Index";
                    yield return "Subindex";
                    yield return "Memory";
                }
            }

            /// <summary>
            /// Parameters values
            /// </summary>
            public override IEnumerable<object> Values
            {
                get 
                {
                    yield return Index;
                    yield return Subindex;
                    yield return Memory;
                }
            }

            /// <summary>
            /// Reset parameters to default
            /// </summary>
            public override void ResetToDefault()
            {
                // Index and Subindex get the same default as the one given to the multiplexer.
                Index = 0x2000;
                Subindex = 0x00;
                Memory = 1;

            }
            #endregion
        }
    }
}
