namespace Dorrevia.Toolbox.BusinessLogic.FirmwareDownload
{
    using System.ComponentModel;

    /// <summary>
    /// Firmware state enum
    /// </summary>
    public enum FirmwareState
    { 
        /// <summary>
        /// N/A
        /// </summary>
        [Description("N/A")]
        Undefined = 0,
        /// <summary>
        /// Flash BootBlock Image
        /// </summary>
        [Description("Flash BootBlock Image")]
        ciIsBootBlock = 1,
        /// <summary>
        /// Flash Program Image
        /// </summary>
        [Description("Flash Program Image")]
        ciIsFlashApp = 2,
        /// <summary>
        /// Internal RAM Program Image
        /// </summary>
        [Description("Internal RAM Program Image")]
        ciIsIntRamApp = 3,
        /// <summary>
        /// External RAM Program Image
        /// </summary>
        [Description("External RAM Program Image")]
        ciIsExtRamApp = 4
    }
}
