namespace Dorrevia.Toolbox.BusinessLogic.StateMachine
{
    /// <summary>
    /// A control or status word seen as a fixed number of bits; bit 0 is the least significant bit
    /// of the object dictionary value.
    /// </summary>
    public interface IWord
    {
        int BitCount { get; }
        bool this[int index] { get; set; }
        Message ToMessage();
        Message ToMessage(enumBusType busType);
        void CopyTo(bool[] array);
        void ReadODValue(ushort value);
    }
}
