namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    /// <summary>
    /// Keys of the DS402 drive commands (Command.Commands). One control word pattern can stand for
    /// several transitions; each transition has its own key, named after the command and, for the
    /// further ones, numbered _Alt.
    /// </summary>
    public enum DriveCommand
    {
        Shutdown,
        SwitchOn,
        EnableOperation,
        DisableOperation,
        Shutdown_Alt,
        DisableVoltage,
        Shutdown_Alt2,
        DisableVoltage_Alt,
        DisableVoltage_Alt2,
        QuickStop,
        DisableVoltage_Alt3,
        FaultReset,
        FaultReset_Alt
    }
}
