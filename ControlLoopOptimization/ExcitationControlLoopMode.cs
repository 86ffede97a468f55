namespace Dorrevia.Toolbox.ControlLoopOptimization
{
    /// <summary>
    /// The control loop the excitation signal is added to. The runner writes it to the drive as the
    /// excitation bias: 0 for Current, 1 for Velocity.
    /// </summary>
    public enum ExcitationControlLoopMode : byte { Current = 0, Velocity };
}
