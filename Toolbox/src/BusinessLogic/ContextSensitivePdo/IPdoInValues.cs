namespace Dorrevia.Toolbox.BusinessLogic.ContextSensitivePdo
{
    /// <summary>
    /// Received process data, read by byte offset.
    /// </summary>
    public interface IPdoInValues
    {
        /// <summary>
        /// Copies buffer.Length bytes from the given offset into buffer; false when the data is
        /// shorter.
        /// </summary>
        bool GetData(int offset, byte[] buffer);
    }
}
