namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    /// <summary>
    /// Object dictionary indices of the drive objects the drive control addresses by name: the
    /// CiA 402 words and the CAM module objects (0x38xx).
    /// </summary>
    public enum StandardObjects : ushort
    {
        ControlWord = 0x6040,
        StatusWord = 0x6041,
        ModesOfOperation = 0x6060,
        /// <summary>
        /// Guide value position handed to the CAM module (UNSIGNED32).
        /// </summary>
        ModuleGuidanceValue = 0x3802,
        /// <summary>
        /// Guide value velocity handed to the CAM module (INTEGER32).
        /// </summary>
        ModuleVelGuidanceValue = 0x3804,
        ModuleMasterOffset = 0x3806,
        ModuleSlaveOffset = 0x3807,
        /// <summary>
        /// Active profile (bits 0 to 10, counted from 1) and change options (bits 13 to 15).
        /// </summary>
        ModuleCamSelection = 0x3808,
        ModuleMinBlendDistance = 0x380A,
        /// <summary>
        /// CAM command: control code and parameters 1 to 3 at subindices 1 to 4.
        /// </summary>
        ModuleSwitchAction = 0x3840
    }
}
