using System;


namespace Dorrevia.Toolbox.BusinessLogic
{
    /// <summary>
    /// Progress report for a file transfer step. For some restart and reset operations it is raised
    /// twice, before and after.
    /// </summary>
    public class FileTransferProgressEventArgs : EventArgs
    {
        /// <summary>
        /// The operation being carried out.   This corresponds the the 
        /// DdiCommand::CommandType.
        /// </summary>
        public FileTransferOperation Operation { get; set; }
        
        /// <summary>
        /// The Opcode that was performed as part of this operation.
        /// </summary>
        public Opcodes Opcode { get; set; }

        /// <summary>
        /// Normally this event will be fired after the completion of every
        /// step on the device.   Some restart/reset operations will call
        /// the event once before the operation begins with 
        /// OperationComplete equal to false and once after with
        /// OperationComplete equal to true.
        /// 
        /// Carefully examine other values like the Operation or 
        /// OperationStep properties to get more definitive information on
        /// the actual operation that has been performed.
        /// </summary>
        public bool OperationComplete { get; set; }

        /// <summary>
        /// Indicates that the operation compeleted without error or not.
        /// </summary>
        public bool OperationSuccessful { get; set; }

        /// <summary>
        /// Generic tag associated with this this progress.
        /// Currently used by download firmware operation to record
        /// the current state (PrepareForDownload, 
        /// LoadImage,EraseFlash,LoadImage,FlashImage etc..)
        /// </summary>
        public object Tag { get; set; }
    }   

    /// <summary>
    /// To be thrown in case of a file transfer related exception..
    /// </summary>
    public class FileTransferException : Exception
    {
        /// <summary>
        /// Extended Info on the exception.
        /// </summary>
        public string ErrorMessage = "";

        /// <summary>
        /// Extended Info on the exception.
        /// </summary>
        public int ErrorCode = -1;

        /// <summary>
        /// ErrorCode keeps its initial value of -1 unless a value is passed here. The message goes
        /// in ErrorMessage, not Exception.Message.
        /// </summary>
        public FileTransferException(int errCode, string errMsg)
        {
            ErrorCode = errCode;
            ErrorMessage = errMsg;
        }

        /// <summary>
        /// The format includes only the code and the message. There is no stack trace and no inner
        /// exception.
        /// </summary>
        public override string ToString()
        {
            return string.Format("File Transfer Exception: ErrorCode: {0} Message: {1}", ErrorCode, ErrorMessage);
        }
    }   
}
