using System;

namespace Ralronix.CLR.CabinetLib
{
    /// <summary>
    /// Raised before a stored file is extracted. The handler sets FileName, the local file the
    /// bytes are written to.
    /// </summary>
    public class ExtractOpenHandlerEventArgs : EventArgs
    {
        /// <summary>
        /// The name under which the file is stored in the cabinet.
        /// </summary>
        public string StoreName { get; set; }

        /// <summary>
        /// The local file to extract to.
        /// </summary>
        public string FileName { get; set; }
    }

    /// <summary>
    /// Raised after a stored file has been written to FileName. A handler that sets Exception
    /// stops the extraction, which then throws that exception.
    /// </summary>
    public class ExtractCloseHandlerEventArgs : EventArgs
    {
        public string StoreName { get; set; }

        public string FileName { get; set; }

        public Exception Exception { get; set; }
    }

    /// <summary>
    /// Reports a failure while reading a cabinet.
    /// </summary>
    public class ExtractErrorHandlerEventArgs : EventArgs
    {
        private string _message;
        private Exception _exception;

        public ExtractErrorHandlerEventArgs(string message, Exception exception)
        {
            _message = message;
            _exception = exception;
        }

        public string Message
        {
            get { return _message; }
        }

        public Exception Exception
        {
            get { return _exception; }
        }
    }
}
