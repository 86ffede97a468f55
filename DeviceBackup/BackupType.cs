/*
 * Enumerations for a backup's result, state and type; SelectBackupForm branches on the result and
 * type values.
 */
using System;
using System.Xml.Serialization;

namespace Dorrevia.Toolbox.DeviceBackup
{
    public enum enumBackupResult
    {
        Success,
        Failed,
        Expand
    }

    public enum enumBackupState { Full, Partial }

    public enum enumBackupType { Single, Multi };
}
