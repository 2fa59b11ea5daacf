/*
 * Wraps a free-text message with the label and error details kept by ActionData. The message is
 * set at construction and stays writable through the grid-visible Message property.
 */
using Ralronix.CLR.Core;
using System.ComponentModel;

namespace Ralronix.CLR.Controller
{
    public class RelativeMCMCalibrationProgressActionData : ActionData
    {
        string _message;

        internal RelativeMCMCalibrationProgressActionData(string label, string message, ClrError errorCode, string errorString)
            : base(label, errorCode, errorString)
        {
            _message = message;
        }
        /// <summary>
        /// This member is visible in the ActionData Grid.
        /// </summary>
        [Browsable(true)]
        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }
    }
}
