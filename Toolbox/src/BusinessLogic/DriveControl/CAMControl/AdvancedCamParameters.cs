using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    /// <summary>
    /// Common base class for any parameters used by Advanced CAM actions and exit conditions
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1040:AvoidEmptyInterfaces")]
    public abstract class AdvancedCamParameters
    {
        /// <summary>
        /// Implementing <see cref="AdvancedCamAction"/> and <see cref="AdvancedCamExitCondition"/> classes shall override this to return a collection of implementation specific names of parameters
        /// </summary>
        [Browsable(false)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public abstract IEnumerable<string> Names { get; }
        /// <summary>
        /// Implementing <see cref="AdvancedCamAction"/> and <see cref="AdvancedCamExitCondition"/> classes shall override this to return a collection of implementation specific values of parameters
        /// </summary>
        [Browsable(false)]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public abstract IEnumerable<object> Values { get; }

        /// <summary>
        /// Implementing type shall override this with code to reset the set of parameters to factory default values
        /// </summary>
        public abstract void ResetToDefault();

        /// <summary>
        /// This callback is unset by default, so setting it is optional for any type of parameters.
        /// </summary>
        internal Action OnParameterChanged { get; set; }

        /// <summary>
        /// Overrides <see cref="ToString"/> to return a simple placeholder string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return " ... ";
        }

        /// <summary>
        /// A single shared instance serves every action or exit condition that has no parameters.
        /// Its private constructor prevents other instances from being created.
        /// </summary>
        public class EmptyParameters : AdvancedCamParameters
        {
            public static readonly EmptyParameters Instance = new EmptyParameters();

            /// <summary>
            /// The arrays are shared and always empty, so Names and Values enumerate nothing.
            /// </summary>
            private static string[] emptyNames = new string[0];
            private static object[] emptyValues = new object[0];

            private EmptyParameters()
            {
            }

            public override IEnumerable<string> Names { get { return emptyNames; } }
            public override IEnumerable<object> Values { get { return emptyValues; } }
            /// <summary>
            /// There is nothing to reset, so this intentionally does nothing.
            /// </summary>
            public override void ResetToDefault()
            {
            }

            public override string ToString()
            {
                return "[empty]";
            }
        }
    }
}
