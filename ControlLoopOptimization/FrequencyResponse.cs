/*
 * Declares the option enums for a frequency response run: torque, velocity or positioning mode,
 * open or closed loop, constant or adaptive amplitude, and a run state stored as an int while the
 * others are byte-based.
 */
using System.Timers;

using Dorrevia.Toolbox.BusinessLogic;
using Dorrevia.Toolbox.BusinessLogic.DeviceImplementation;

namespace Dorrevia.Toolbox.ControlLoopOptimization
{
    #region enums

    public enum FrequencyResponseMode        : byte { Torque = 0, Velocity, Positioning };
    public enum FrequencyResponseControlLoopMode : byte { Open = 0, Closed };
    public enum FrequencyResponseAmplitudeMode   : byte { Constant = 0, Adaptive };
    public enum FrequencyResponseRunState    : int { None = 0, Offline, Ready, Configuring, Running, Acquiring, Error };

    #endregion
}
