using System;
using System.ComponentModel;

namespace ZALRELIN.Common
{
    /// <summary>
    /// The end of a program run by AsyncExecuteProcessTask, or one line of its output.
    /// </summary>
    public class AsyncExecuteCompletedEventArgs : AsyncCompletedEventArgs
    {
        public AsyncExecuteCompletedEventArgs(string result, int errorCode, string errorText, Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
            Result = result;
            ErrorCode = errorCode;
            ErrorText = errorText;
        }

        /// <summary>
        /// All the output at the end; the line itself for a new line.
        /// </summary>
        public string Result { get; private set; }

        /// <summary>
        /// The program's exit code.
        /// </summary>
        public int ErrorCode { get; private set; }

        public string ErrorText { get; private set; }
    }
}
