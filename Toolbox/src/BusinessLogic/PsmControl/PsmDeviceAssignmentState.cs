using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.PsmControl
{
    /// <summary>
    /// Describes the state of the PSM network device a manual assigment operation.
    /// </summary>
    public enum PsmDeviceAssignmentState : uint
    {        
        /// <summary>
        /// Idle state, new commands can be issued
        /// </summary>
        [Description("Idle state, new commands can be issued")]
        Idle = 0,
        /// <summary>
        /// Automatic assignment state, device is currently processing an automatic ID assignment command.
        /// </summary>
        [Description("Automatic assignment state, device is currently processing an automatic ID assignment command.")]
        AutomaticAssignment = 1,

        /// <summary>
        /// Manual assignment state, device is currently processing a manual ID assignment command.
        /// </summary>
        [Description("Manual assignment state, device is currently processing a manual ID assignment command.")]
        ManualAssignment = 2,

        /// <summary>
        /// Test port active state, device is currently processing a network ping command.
        /// </summary>
        [Description("Test port active state, device is currently processing a network ping command.")]
        Testing = 3,

        /// <summary>
        /// Aborting state, device is processing an abort request.
        /// </summary>
        [Description("Aborting state, device is processing an abort request.")]
        Aborting = 4,

        /// <summary>
        /// Error state, an error occurred
        /// </summary>
        [Description("Error state, an error occurred")]
        Error = 5,

        /// <summary>
        /// Done state, device have completed the operation without error
        /// </summary>
        [Description("Done state, device have completed the operation without error")]
        Done = 6,


        /// <summary>
        /// Undefined state: the current PSM Assignment state cannot be determined
        /// </summary>
        [Description("Undefined state: the current PSM Assignment state cannot be determined")]
        Undefined = 10
    }
}
