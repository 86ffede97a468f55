/*
 * Contract for a drive operating mode: it exposes status and control word bits by index with
 * descriptions, reads the status and control words, configures the control word, and identifies
 * itself by Name, ModeId and ContextSelector.
 */
using Dorrevia.Toolbox.BusinessLogic.StateMachine;

namespace Dorrevia.Toolbox.BusinessLogic.DriveControl
{
    public interface IDriveMode : IDeviceMode
    {
        string Name { get; }
        enumModesOfOperation ModeId { get; }
        bool GetStatusBitValue(int index);
        void SetControlBitValue(int index, bool value);
        void ResetControlBits();
        void ReadStatusWord(IStatusWord word);
        bool ReactToStatusWord();
        void ReadControlWord(IControlWord word);
        void ConfigureControlWord(IControlWord word);
        string GetStatusBitDescription(int index);
        string GetControlBitDescription(int index);
        byte ContextSelector { get; }
    }
}
