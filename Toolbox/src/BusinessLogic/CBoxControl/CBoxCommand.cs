using System;

using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.CBoxControl
{
    /// <summary>
    /// A one-step command: a fixed control word plus the transition it is meant to cause.
    /// </summary>
    class CBoxCommand : ICommand
    {
        #region ICommand implementation

        public ITransition Transition { get; set; }
        public IControlWord ControlWord { get; set; }
        public String Name { get; set; }


        /// <summary>
        /// Function to get the control word (this is only used when commands take more than one step i.e. Init)
        /// </summary>
        /// <param name="mode"></param>
        /// <returns></returns>
        public IControlWord GetControlWord(IDeviceMode mode) {
            return ControlWord;
        }

        #endregion ICommand implementation
    }
}
