using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.SabControl
{
    /// <summary>
    /// Describes the state of the PSM network device a manual assigment operation.
    /// </summary>
    public enum SabDeviceAssignmentState : uint
    {
        /// <summary>
        /// Idle state, new commands can be issued
        /// </summary>
        [Description("Idle state, new commands can be issued")]
        Idle = 0,

        /// <summary>
        /// Busy state, device is currently processing an ID assignment command.
        /// Wait until back in idle state, to evaluate results and errors.
        /// </summary>
        [Description("Busy state, device is currently processing an ID assignment command. Wait until back in idle state, to evaluate results and errors.")]
        Busy = 1
    }
}
