/*
 * Pairs a name and a state-machine transition with the control word to send for it, and hands that
 * word out through WordOperations.Clone.
 */
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.ProfiDriveControl
{
    public class ProfiDriveCommand : ICommand
    {
        #region ICommand members

        public ITransition Transition { get; set; }

        public string Name { get; set; }

        public IControlWord ControlWord
        {
            get;
            set;
        }

        public IControlWord GetControlWord(IDeviceMode mode)
        {
            return WordOperations.Clone(this.ControlWord) as IControlWord;
        }

        #endregion


        /// <summary>
        /// Name is compared by value, while Transition and ControlWord are compared by reference.
        /// Two commands holding equal but separate control words are therefore not equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (!(obj is ProfiDriveCommand))
                return false;
            ProfiDriveCommand pp = obj as ProfiDriveCommand;
            return (this.Name == pp.Name)
                && this.Transition == pp.Transition
                && this.ControlWord == pp.ControlWord;
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
