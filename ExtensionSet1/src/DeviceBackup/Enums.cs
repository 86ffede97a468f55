/*
 * Enums for device backup: result (success, failed, partial), full or partial state, single or
 * multi type, and all-versus-selected selection.
 */
namespace Dorrevia.Toolbox.ExtensionSet1.DeviceBackup
{
    public enum enumBackupResult
    {
        Success = 0,
        Failed = 1,
        Partial = 2,
    }
    public enum enumBackupState
    {
        Full = 0,
        Partial = 1
    }
    public enum enumBackupType
    {
        Single = 0,
        Multi = 1
    }
    public enum enumSelection
    {
        ALL = 0,
        SELECTED = 1
    }
}
