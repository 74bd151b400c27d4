using System;

namespace BelviLix.Plugins.MagiCOM
{
    /// <summary>
    /// Class for BelviLixCOMError exceptions.
    /// </summary>
    [Serializable]
    public class MagiCOMException : Exception 
    {
        #region Class Members
        /// <summary>
        /// Error code returned from BelviLix COM.
        /// </summary>
        public int ErrorCode { get; private set; }

        /// <summary>
        /// Text of the wrapper call and its arguments at the time of the error.
        /// </summary>
        public string CallString { get; private set; }

        /// <summary>
        /// Raw text from the server's getLastError, before any ErrorMsg extraction.
        /// </summary>
        public string LastError { get; private set; }

        #endregion Class Members

        /// <summary>
        /// Initializes a new instance of the MagiCOMException class.
        /// </summary>
        /// <param name="message">Message string to add to the exception string written to log.</param>
        /// <param name="error_code">Integer error code returned from BelviLix COM.</param>
        /// <param name="last_error">Error message from BelviLix COM function get_Error() that was
        /// returned from BelviLix COM when last error/failure occured.</param>
        public MagiCOMException(string message, int error_code, string last_error, string call_string)
            : base(message)
        {
            // Source is fixed so that log entries from this exception can be told apart from those
            // of other sources.
            this.Source = "BelviLix COM";
            this.ErrorCode = error_code;
            this.CallString = call_string;
            this.LastError = last_error;
        }
    }
}
