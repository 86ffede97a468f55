/*
 * Defines the outcomes of loading a CAM profile as ushort codes with Description texts.
 */
using System.ComponentModel;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl.CAMControl
{
    public enum ResultOfCamProfileLoad : ushort
    {
        [Description("No error")]
        NoError = 0x0000,
        [Description("Error opening file / File corrupt")]
        ErrorFile = 0x0001,
        [Description("Error in element controlParameter")]
        ErrorControlParameterSet = 0x0002,
        /// <summary>
        /// NotApplicable uses ushort.MaxValue (65535) and has no Description, keeping it far from
        /// the small error codes.
        /// </summary>
        NotApplicable = ushort.MaxValue
    }
}
