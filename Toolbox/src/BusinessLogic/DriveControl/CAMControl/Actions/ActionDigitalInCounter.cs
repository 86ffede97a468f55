using System;
using System.Collections.Generic;
using System.ComponentModel;
using Dorrevia.Toolbox.Util.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl.Actions
{
    /// <summary>
    /// Manages counting the number of digital in
    /// </summary>
	public sealed class ActionDigitalInCounter : AdvancedCamAction
	{
		/// <summary>
		/// Represents the different counter types
		/// </summary>
		public enum DigitalInCounterActionType : int
        {
            /// <summary>
            /// Reset to 0
            /// </summary>
            reset = 0,

            /// <summary>
            /// Start a counter
            /// </summary>
            start = 1,

            /// <summary>
            /// Stop the counter
            /// </summary>
            stop = 2,
		}

		/// <summary>
		/// Represents the digital in counter start edge.
		/// </summary>
		public enum DigitalInCounterStartEdge : int
        {
            /// <summary>
            /// None
            /// </summary>
            [Description("N/A")]
            None = 0,

            /// <summary>
            /// Rising
            /// </summary>
            rising = 1,

            /// <summary>
            /// Falling
            /// </summary>
            falling = 2,

            /// <summary>
            /// Both
            /// </summary>
            both = 3

        }

        /// <summary>
        /// ActionDigitalInCounter Constructor
        /// </summary>
        /// <param name="actionId"></param>
        public ActionDigitalInCounter(ushort actionId) : base(AdvancedCamActionType.DigitalInCounter, actionId, new Parameters())
		{
		}

        /// <summary>
        /// Parameters class for the DigitalInCounter action.
        /// </summary>
		public class Parameters : AdvancedCamParameters
		{
            /// <summary>
            /// m_type starts as reset, which matches the None edge that m_edge starts with.
            /// </summary>
            private DigitalInCounterActionType m_type;
			private byte m_input;
			private DigitalInCounterStartEdge m_edge;



            #region Public Interface

            /// <summary>
            /// Type: Represent different types of counter modes
            /// </summary>
            [PropertyOrder(0)]
            [Description("Indicates the Digital In Counter Action type.")]
            public DigitalInCounterActionType Type
            {
                get { return m_type; }
                set
                {
                    m_type = value;

                    // Changing Type overwrites the stored edge, so an edge chosen earlier is lost;
                    // start always begins again at rising.
                    switch (m_type)
                    {
                        case DigitalInCounterActionType.reset:
                        // Both reset and stop carry no edge, which keeps the rule that only start
                        // has an edge other than None.
                        case DigitalInCounterActionType.stop:
							m_edge = DigitalInCounterStartEdge.None;
                            break;
                        case DigitalInCounterActionType.start:
							m_edge = DigitalInCounterStartEdge.rising;
							break;
                    }
                }
            }

            /// <summary>
            /// Input: The first or the second input counter
            /// </summary>
            [PropertyOrder(1)]
            [Description("Selects if the first or the second digital input counter is affected.")]
            public byte Input
            {
                get { return m_input; }
                set
                {
                    if (value < 1 || value > 2)
                    {
                        throw new ArgumentException("The input value can only be set to 1 or 2.");
                    }

                    m_input = value;
                }
            }

            /// <summary>
            /// Edge: In process of counting, what input events are counted.
            /// </summary>
            [Description("Indicates which input events are counted. Only applicable for when the counter type is Start.")]
            [PropertyOrder(2)]
            public DigitalInCounterStartEdge Edge
            {
                // For any type other than start the getter reports None, whatever m_edge holds.
                get { return Type == DigitalInCounterActionType.start ? m_edge : DigitalInCounterStartEdge.None; }
                set
                {
                    // With type start, None is refused; with any other type, only None is
                    // accepted. So Type must be set before Edge.
                    if (Type == DigitalInCounterActionType.start)
                    {
                        if (value != DigitalInCounterStartEdge.None)
                        {
                            m_edge = value;
                        }
                        else
                        {
                            // Thrown without a message, as is the exception below.
                            throw new ArgumentException();
                        }
                    }
                    else
                    {
                        if (value != DigitalInCounterStartEdge.None)
                        {
                            throw new ArgumentException();
                        }
                    }
                }
            }

            /// <summary>
            /// Parameter Member Names
            /// </summary>
            public override IEnumerable<string> Names
            {
                get
                {
                    yield return "Type";
                    yield return "Input";

                    // Edge is listed only for start, so the number of entries is 2 or 3; Values
                    // applies the same check so the two lists stay aligned.
                    if (Type == DigitalInCounterActionType.start)
                    {
                        yield return "Edge";
                    }
                }
            }

            /// <summary>
            /// Parameters values
            /// </summary>
            public override IEnumerable<object> Values
            {
                get 
                { 
                    yield return Type;
                    yield return Input;

                    if (Type == DigitalInCounterActionType.start)
                    {
                        yield return Edge;
                    }
                }
            }

            /// <summary>
            /// Reset parameters to default
            /// </summary>
            public override void ResetToDefault()
            {
                // Type must come first: setting it to reset forces the edge to None, and only then
                // does Edge = None pass the check.
                Type = DigitalInCounterActionType.reset;
                Input = 1;
                Edge = DigitalInCounterStartEdge.None;
            }
            #endregion
        }
    }
}
