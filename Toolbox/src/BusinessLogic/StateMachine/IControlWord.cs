/*
 * Gives a control word either as a ushort object dictionary value or as bytes.
 */
namespace Dorrevia.Toolbox.BusinessLogic.StateMachine
{
    public interface IControlWord : IWord
    {
        ushort ToODValue();
        byte[] GetBytes();
    }
}
