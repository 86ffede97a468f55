/*
 * Exposes status word flags as settable booleans and compares against another status word or
 * against a raw value of any type.
 */
namespace Dorrevia.Toolbox.BusinessLogic.StateMachine
{
    public interface IStatusWord : IWord
    {
        bool StatusVoltageEnabled { get; set; }
        bool StatusQuickStop { get; set; }
        bool StatusWarning { get; set; }
        bool StatusRemote { get; set; }
        bool StatusTargetReached { get; set; }
        bool StatusInternalLimitActive { get; set; }

        bool Equals(IStatusWord statusWord);
        bool EqualsValue<T>(T value);
    }
}
