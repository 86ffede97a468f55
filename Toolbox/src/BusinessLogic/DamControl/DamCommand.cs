/*
 * Holds a named command with a state-machine transition and a control word, which callers can read
 * only through GetControlWord.
 */
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.DamControl
{
    class DamCommand : ICommand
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
            // The mode argument is ignored, and the as cast yields null if Clone returns something
            // other than an IControlWord.
            return WordOperations.Clone(ControlWord) as IControlWord;
        }

        public string Name
        {
            get;
            set;
        }

        #endregion
    }
}
