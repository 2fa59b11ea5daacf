using System;
using Ralronix.CLR.Core;
using Ralronix.CLR.MathLibCS;

namespace Ralronix.CLR.Controller
{
    #region SelfTestStatus EventArgs

    /// <summary>
    /// Represents the status of the self test.  It reports what publically defined state the 
    /// test is in, it provides a status message that represents the message that the self test
    /// assigns to eahc different state, it provides an error code associated with the state, and lastly
    /// it provdies indication if the state terminated via user cancel or timeout.  Lastly, it provides
    /// fields to indiate pass/fail status about the self test and provides the test constants used in 
    /// diagnostics for failing the test.
    /// </summary>
    public class SelfTestStatusEventArgs : EventArgs
    {

        #region Member variables
        /// <summary>
        /// The current State of the self test.
        /// </summary>
        public SelfTest.State State;
        /// <summary>
        /// Returns true/false if the user aborted the self test.  This occurs when the tool
        /// was waiting inbetween properties.
        /// </summary>
        public bool UserCancel;
        /// <summary>
        /// Returns true/false if the self test timed it.  
        /// </summary>
        public bool TimedOut;
        public string StatusMessage = "";
        /// <summary>
        /// The constructor always replaces this default with its err argument.
        /// </summary>
        public ClrError ErrorCode = ClrError.AMBIGUOUS;
        /// <summary>
        /// Diagnostic return of the reference mirror mean range statistics.  This statistics are
        /// computed over the main circle of points defined by the tooling ball diameter.
        /// </summary>
        public AsiStat MirrorRangeStat;
        /// <summary>
        /// Diagnostic return of the redference mirror mean quality statistics.  They are computed
        /// over the same circle of points defined over the tooling ball diameter.
        /// </summary>
        public AsiStat MirrorQualityStat;
        /// <summary>
        /// Diagnostic return of the compensations that existded when the process terminatied.  This
        /// is returned serverl times in the case that the constants are last verified.
        /// </summary>
        public SelfTestConstants Constants;

        /// <summary>
        /// Diagnostic return for reference arm test.  This data represents the measured
        /// reference arm length.
        /// </summary>
        public double RefArmLength = double.NaN;
        /// <summary>
        /// Diagnostic return for reference arm test.  This data represents the reference arms
        /// mean quality that was measured over the course of the measurement.
        /// </summary>
        public double RefArmQuality = double.NaN;
        /// <summary>
        /// Diagnototic return for the reference arm test.  This indiacated if the measured quality
        /// was over a certain value or not.
        /// </summary>
        public bool? PassedRefArmQuality = null;
        /// <summary>
        /// Diagnostic return for the reference mirror test.  This represents the difference in the 
        /// first measurement of the mirror and the second.
        /// </summary>
        public bool? PassedMirrorOffsetDelta = null;
        /// <summary>
        /// Diagnostic return for the reference mirror test.  This result is true if all of the points
        /// sampled are within a certain sigma of each others.
        /// </summary>
        public bool? PassedMirrorOffsetStdDev = null;
        /// <summary>
        /// Diagnostic return for the reference mirror test.  This indicated if the mean quality measured during the 
        /// reference mirror test was lower than a minimum given.
        /// </summary>
        public bool? PassedMirrorMeanQuality = null;
        #endregion
        #region Constructor
        /// <summary>
        /// Only the state, message, flags and error code are set here. The diagnostic fields stay
        /// NaN or null until the caller fills them in, so PassedOverall on a fresh instance is
        /// null.
        /// </summary>
        public SelfTestStatusEventArgs(string strMsg, SelfTest.State state, bool bUserCancel, bool bTimedOut
            , ClrError err)
        {
            // strMsg is stored as given, so a null argument replaces the empty default and reaches
            // ToString.
            StatusMessage = strMsg;
            State = state;
            UserCancel = bUserCancel;
            TimedOut = bTimedOut;
            ErrorCode = err;
        }
        #endregion
        #region Properties

        /// <summary>
        /// This property returns true or false indicating the overall pass/fail of the 
        /// majority of the tests, or null if any of the tests has no result.
        /// </summary>
        public bool? PassedOverall
        {
            get
            {
                // Any test without a result makes the overall result null, even when another test
                // has already failed. For example, a failed reference arm quality with no mirror
                // mean quality result gives null, not false.
                if (PassedRefArmQuality == null
                    || PassedMirrorOffsetDelta == null
                    || PassedMirrorOffsetStdDev == null
                    || PassedMirrorMeanQuality == null)
                    return null;

                // The overall pass needs all four results to be true, not just most of them.
                if (PassedRefArmQuality == true
                    && PassedMirrorOffsetDelta == true
                    && PassedMirrorOffsetStdDev == true
                    && PassedMirrorMeanQuality == true)
                    return true;

                // Reached only when all four tests have results and at least one of them is false.
                return false;
            }
        }

        #endregion
        #region Methods
        public override string ToString()
        {
            // Returns the status message so the instance can be logged or displayed directly.
            return StatusMessage;
        }

        #endregion
    }
    #endregion
}
