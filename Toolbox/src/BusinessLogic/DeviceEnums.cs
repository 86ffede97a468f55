using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Fieldbus a device or the network is attached to.
    /// </summary>
    public enum enumBusType
    {
        None = 0,
        EplBus = 1,
        EtherCATBus = 2,
        CanBus = 3,
        ProfiNetBus = 4,
        DDComBus = 5
    }

    /// <summary>
    /// Kind of device; the lower-case name selects the firmware description file
    /// (firmware_drive, firmware_psm, ...).
    /// </summary>
    public enum enumDeviceType
    {
        Unknown = 0,
        Drive,
        Psm,
        Dam,
        Sab,
        Acm,
        CBox,
        EBox,
        Encoder,
        // Device types the Scope traces at one fixed rate.
        X1_Master,
        X1_Elave,
        X2_APU
    }

    /// <summary>
    /// Drive profile as held by object 0x4050.
    /// </summary>
    public enum enumDriveProfile : ushort
    {
        None = 0,
        Ds402 = 1,
        ProfiDriveAc1 = 2,
        ProfiDriveAc4 = 3,
        ProfiDriveAc4DSC = 4
    }

    /// <summary>
    /// Modes of operation as held by objects 0x6060 and 0x6061; negative values are manufacturer
    /// specific.
    /// </summary>
    public enum enumModesOfOperation : sbyte
    {
        CommissioningInertiaM380 = -13,
        InertiaMeasurement = -12,
        FeedbackAdjustment = -6,
        Ama = -5,
        AmplitudCalibration = -4,
        CurveModeCSP = -2,
        ISDCamMode = -1,
        NoMode = 0,
        pp_mode = 1,
        vl_mode = 2,
        pv_mode = 3,
        tq_mode = 4,
        hm_mode = 6,
        ip_mode = 7,
        csp_mode = 8,
        csv_mode = 9,
        cst_mode = 10
    }

    /// <summary>
    /// Product family of a drive, as coded in bits 8 to 11 of the application type code.
    /// </summary>
    public enum enumDeviceProductFamily : byte
    {
        synchron5 = 3,
        encoderless = 5
    }

    /// <summary>
    /// Step of a device search or connection, shown to the user by its description.
    /// </summary>
    public enum enumDeviceIdOperation
    {
        [Description("")]
        none = 0,
        [Description("Communication")]
        communication,
        [Description("Central line scanning")]
        CentralScanning,
        [Description("Decentral line scanning")]
        DecentralScanning
    }

    /// <summary>
    /// Result codes of the device level calls; NoError is the success code of every read and
    /// write.
    /// </summary>
    public enum enumErrors : uint
    {
        NoError = 0,
        ApiError = 0xF8000000
    }
}
