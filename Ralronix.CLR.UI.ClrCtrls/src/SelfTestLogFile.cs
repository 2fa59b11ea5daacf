/*
 * Writes self-test results into an HTML log as table rows, extending HtmlLogFile through its
 * table-of-contents and entry hooks. WriteTOCEntry writes a legend and the column headers only for
 * the first entry; WriteEntry writes one row per call from the Results assigned beforehand.
 * Lengths are converted and formatted through the session's display preferences. Writes are
 * chained through a bResult flag, so once a write reports false the remaining cells are skipped
 * and false is returned. Results must be assigned before WriteEntry runs, since every cell reads
 * from it.
 */
using System;
using System.IO;

using Ralronix.CLR.Controller;
using Ralronix.CLR.Comm;

namespace Ralronix.CLR.UI.ClrCtrls
{
    internal sealed class SelfTestLogFile : HtmlLogFile
    {
        /// <summary>
        /// Latest self-test outcome; every cell in WriteEntry reads from it, so it has to be
        /// non-null before an entry is written.
        /// </summary>
        private SelfTestStatusEventArgs m_results;
        /// <summary>
        /// Session whose Prefs.DisplayFormat supplies the unit suffix and the conversion and
        /// formatting of every length cell.
        /// </summary>
        private Session _session;
        public SelfTestLogFile(Session session)
        {
            _session = session;
        }
        public SelfTestStatusEventArgs Results
        {
            get { return m_results; }
            set { m_results = value; }
        }
        /// <summary>
        /// For the first entry this writes the font tag, a borderless legend table and a spacer
        /// paragraph. It then opens a bordered seven-column table with its header row. That string
        /// ends after the header row without closing the table, so the rows from WriteEntry fall
        /// inside it. For later entries nothing is written and true is returned.
        /// </summary>
        protected override bool WriteTOCEntry(StreamWriter sw, DateTime dt, bool bFirstEntry)
        {
            bool bResult = true;

            if (bFirstEntry)
            {
                bResult = WriteLogLine(sw, "<font face=\"Arial\" size=\"2\">\n");

                if (bResult)
                {
                    string s =
                        "<table border=\"0\" width=\"875\" height=\"1\" align=\"left\" cellpadding=\"4\">\n" +
                        "<tr>\n" +
                        "<td width=440><font face=Arial size=1>Reference arm length</font></td> \n" +
                        "<td width=435><font face=Arial size=1>Mirror at -90 degrees elevation</font></td>\n" +
                        "</tr>\n" +
                        "</table>\n\n" +
                        "<p>&nbsp;</p>\n";

                    bResult = WriteLogLine(sw, s);
                }
                if (bResult)
                {
                    string s =
                        "<table border=\"1\" width=\"875\" height=\"1\" align=\"left\" cellpadding=\"4\">\n" +
                        "<tr>\n" +
                        "<td width=150 height=1 valign=middle><font face=Arial size=1>Date/Time</font></td>\n" +
                        "<td width=225 height=1 valign=middle><font face=Arial size=1>Delta of measurement and nominal value</font></td>\n" +
                        "<td width=75 height=1 valign=middle><font face=Arial size=1>Quality</font></td>\n" +
                        "<td width=100 height=1 valign=middle><font face=Arial size=1>Mirror offset delta</font></td>\n" +
                        "<td width=175 height=1 valign=middle><font face=Arial size=1>Mirror offset standard deviation</font></td>\n" +
                        "<td width=75 height=1 valign=middle><font face=Arial size=1>Mean quality</font></td>\n" +
                        "<td width=75 height=1 valign=middle><font face=Arial size=1>Passed/Failed</font></td>\n" +
                        "</tr>\n";

                    bResult = WriteLogLine(sw, s);
                }
            }

            return bResult;
        }

        /// <summary>
        /// Writes ENTRY_MARKER and then one table row whose seven cells follow the header's column
        /// order. The quality and mirror cells are green when they meet their threshold and red
        /// otherwise.
        /// </summary>
        protected override bool WriteEntry(StreamWriter sw, DateTime dt)
        {
            // Read once and appended after each converted length, so all length cells share one
            // unit label.
            string strUnits = _session.Prefs.DisplayFormat.LinearUnitsSuffix;
            bool bResult = WriteLogLine(sw, "\n");

            // The marker sits between newlines ahead of the row's opening tag.
            if (bResult)
                WriteLogLine(sw, ENTRY_MARKER);

            if (bResult)
                bResult = WriteLogLine(sw, "\n");

            if (bResult)
                bResult = WriteLogLine(sw, "<tr>\n");

            if (bResult)
            {

                string s = "";
                String sDateTime = "";

                // NodeName must be non-null; a name such as "A1" gives "A1 " followed by
                // dt.ToString(), while an empty name leaves only the time.
                if (NodeName.Length > 0)
                    sDateTime = String.Format("{0} {1}", NodeName, dt.ToString());
                else
                    sDateTime = dt.ToString();

                s = String.Format("<td width=150 height=1 valign=middle><b><font face=Arial size=1>{0}</font></b></td>\n",
                    sDateTime
                    );

                bResult = WriteLogLine(sw, s);
            }

            if (bResult)
            {
                // Signed delta, measured minus nominal, computed in linear units before
                // conversion. A reference arm shorter than nominal therefore shows as negative.
                // This cell has no threshold coloring.
                string fmtRefArmDelta = _session.Prefs.DisplayFormat.FormatLinearToString(_session.Prefs.DisplayFormat.LinearUnitsToUserUnits(
                    m_results.RefArmLength - m_results.Constants.RefArmNominal
                    ));

                string s = String.Format("<td width=225 height=1 valign=middle><b><font face=Arial size=1>{0} {1}</font></b></td>\n",
                     fmtRefArmDelta,
                     strUnits
                    );

                bResult = WriteLogLine(sw, s);
            }
            if (bResult)
            {
                string s = "";

                // Quality passes at or above the threshold, so a value equal to it is green. F3
                // keeps three decimals, e.g. 12.3456 is shown as "12.346 (dB)".
                if (m_results.RefArmQuality >= m_results.Constants.RefArmQualityThreshold)
                {
                    s = String.Format("<td width=75 height=1 valign=middle><b><font color=#008000 face=Arial size=1>{0:F3} (dB)</font></b></td>\n",
                        m_results.RefArmQuality
                    );
                }
                else
                {
                    s = String.Format("<td width=75 height=1 valign=middle><b><font color=#FF0000 face=Arial size=1>{0:F3} (dB)</font></b></td>\n",
                        m_results.RefArmQuality
                        );
                }

                bResult = WriteLogLine(sw, s);
            }
            if (bResult)
            {
                string s = "";
                // The mean offset is made absolute first, so -0.05 and 0.05 are displayed and
                // tested the same and the sign is not shown.
                double value = m_results.MirrorRangeStat.Mean;

                if (value < 0.0)
                    value *= -1.0;

                string fmtMeanValue = _session.Prefs.DisplayFormat.FormatLinearToString(_session.Prefs.DisplayFormat.LinearUnitsToUserUnits(value));
                // Compared in raw linear units, before user-unit conversion, with strict
                // less-than: a mean equal to OffsetDeltaThreshold is red.
                if (value < m_results.Constants.OffsetDeltaThreshold)
                {
                    s = String.Format("<td width=100 height=1 valign=middle><b><font color=#008000 face=Arial size=1>{0} {1}</font></b></td>\n",
                        fmtMeanValue,
                        strUnits
                        );
                }
                else
                {
                    s = String.Format("<td width=100 height=1 valign=middle><b><font color=#ff0000 face=Arial size=1>{0} {1}</font></b></td>\n",
                        fmtMeanValue,
                        strUnits
                        );
                }

                bResult = WriteLogLine(sw, s);
            }
            if (bResult)
            {
                string s = "";
                // Formatted from the raw standard deviation, which cannot be negative, so no
                // absolute value is taken here.
                string fmtStdDev = _session.Prefs.DisplayFormat.FormatLinearToString(_session.Prefs.DisplayFormat.LinearUnitsToUserUnits(m_results.MirrorRangeStat.StandardDeviation));
                // Strict less-than, as with the offset mean: a spread exactly at
                // OffsetStdDevThreshold is red.
                if (m_results.MirrorRangeStat.StandardDeviation < m_results.Constants.OffsetStdDevThreshold)
                {
                    s = String.Format("<td width=175 height=1 valign=middle><b><font color=#008000 face=Arial size=1>{0} {1}</font></b></td>\n",
                        fmtStdDev,
                        strUnits
                        );
                }
                else
                {
                    s = String.Format("<td width=175 height=1 valign=middle><b><font color=#FF0000 face=Arial size=1>{0} {1}</font></b></td>\n",
                        fmtStdDev,
                        strUnits
                        );
                }

                bResult = WriteLogLine(sw, s);
            }
            if (bResult)
            {
                string s = "";

                // Mean mirror quality uses >= like the reference-arm quality, so reaching the
                // threshold counts as green.
                if (m_results.MirrorQualityStat.Mean >= m_results.Constants.MeanQualityThreshold)
                {
                    s = String.Format("<td width=75 height=1 valign=middle><b><font color=#008000 face=Arial size=1>{0:F3} (dB)</font></b></td>\n",
                        m_results.MirrorQualityStat.Mean
                        );
                }
                else
                {
                    s = String.Format("<td width=75 height=1 valign=middle><b><font color=#FF0000 face=Arial size=1>{0:F3} (dB)</font></b></td>\n",
                        m_results.MirrorQualityStat.Mean
                        );
                }

                bResult = WriteLogLine(sw, s);
            }

            if (bResult)
            {
                string s = "";

                // Precedence is timeout, then user cancel, then any error code other than NoError,
                // else Passed. A run that both timed out and was cancelled shows Failed. Passed
                // depends only on these flags, not on the threshold tests in the earlier cells.
                if (m_results.TimedOut)
                {
                    s = "<td width=75 height=1 valign=middle><b><font color=#008000 face=Arial size=1>Failed</font></b></td>\n";
                }
                else if (m_results.UserCancel)
                {
                    s = "<td width=75 height=1 valign=middle><b><font color=#008000 face=Arial size=1>Cancelled</font></b></td>\n";
                }
                else if (m_results.ErrorCode != Ralronix.CLR.Core.ClrError.NoError)
                {
                    s = "<td width=75 height=1 valign=middle><b><font color=#008000 face=Arial size=1>Error</font></b></td>\n";
                }
                else
                {
                    s = "<td width=75 height=1 valign=middle><b><font color=#008000 face=Arial size=1>Passed</font></b></td>\n";
                }

                bResult = WriteLogLine(sw, s);
            }



            // Closes only the row; the table opened in WriteTOCEntry is not closed here.
            if (bResult)
                bResult = WriteLogLine(sw, "</tr>\n");

            return bResult;
        }
    }
}
