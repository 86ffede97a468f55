/*
 * Command object holding a name, the transition it performs and a control word. The word can be
 * set publicly but is read back only through GetControlWord, which passes it through
 * WordOperations.Clone.
 */
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.PsmControl
{
    internal class PsmCommand : ICommand
    {
        #region ICommand Members

        public ITransition Transition
        {
            get;
            set;
        }

        public IControlWord ControlWord
        {
            private get;
            set;
        }

        public IControlWord GetControlWord(IDeviceMode mode)
        {
            // The as cast yields null if the cloned object is not an IControlWord.
            return WordOperations.Clone(ControlWord) as IControlWord;
        }

        #endregion

        #region IDeviceCommand Members


        public string Name
        {
            get;
            set;
        }

        #endregion
    }
}
