namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.SynchronizedMotion
{
    /// <summary>
    /// Block in which the slave stands still over its guide window.
    /// </summary>
    public interface IStandstillBlock : IBlock
    {
    }
}
