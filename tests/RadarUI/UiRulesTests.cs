/*
 * Checks rules of the UI library that need no instrument: string table lookup, window positions
 * kept in the registry, and a form that restores and saves its position. It also covers the focus
 * limits control, the chart control and the self-test HTML log. Tests that create windows run
 * their bodies through UiThread.Run, so every form lives on the one shared UI thread; the others
 * call the library directly. Each window name and log file gets a new Guid, so runs never see each
 * other's stored state.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.UI.ClrCtrls;
using Xunit;

namespace Ralronix.Tests.RadarUI
{
    /// <summary>Rules of the 002 dialogs that need no instrument.</summary>
    [Collection("RadarUI forms")]
    public class UiRulesTests
    {
        [Fact]
        public void StringTableTurnsBackslashNIntoNewlineAndMarksMissingKeys()
        {
            // A backslash-n in the table entry comes back as a real newline, and an unknown key
            // gives the fixed marker text rather than throwing.
            Assert.EndsWith("position:\n", ClrUI.GetLocalStr("CouldNotGetCurrentPositionErr"));
            Assert.Equal("<Missing String Table Entry>", ClrUI.GetLocalStr("NoSuchKey"));
            // Every key BeamPositionForm formats with an argument holds its {0}.
            Assert.Contains("{0}", ClrUI.GetLocalStr("FailedToMeasureTriBecause"));
        }

        [Fact]
        public void WindowPositionIsStoredAndRestoredByWindowText()
        {
            string strName = "RadarUI test " + Guid.NewGuid();
            new ClrUI().WindowPositionList.StoreWindowPosition(strName, new Rectangle(10, 20, 300, 200), true);

            // A new ClrUI reads the positions back from the registry.
            Assert.Equal(new Rectangle(10, 20, 300, 200), new ClrUI().WindowPositionList.GetWindowPosition(strName));
            // A name that was never stored gives a rectangle of zero width, not an exception.
            Assert.Equal(0, new ClrUI().WindowPositionList.GetWindowPosition("never stored " + strName).Width);
        }

        [Fact]
        public void FormRestoresItsStoredPositionAndStoresItOnClosing()
        {
            UiThread.Run(delegate
            {
                ClrUI ui = new ClrUI();
                using (SizableForm form = new SizableForm())
                {
                    form.Text = "RadarUI position " + Guid.NewGuid();
                    // The position is stored before UI is assigned and the form is shown, so it is
                    // there to be applied when the form appears.
                    ui.WindowPositionList.StoreWindowPosition(form.Text, new Rectangle(40, 50, 320, 240), false);
                    form.UI = ui;
                    form.Show();
                    // DoEvents lets the form process its show messages before Location and Size
                    // are checked.
                    Application.DoEvents();
                    Assert.Equal(new Point(40, 50), form.Location);
                    Assert.Equal(new Size(320, 240), form.Size);

                    form.Location = new Point(60, 70);
                    // Closing stores the moved location under the form's text, and the same ui
                    // object then returns it.
                    form.Close();
                    Assert.Equal(new Point(60, 70), ui.WindowPositionList.GetWindowPosition(form.Text).Location);
                }
            });
        }

        /// <summary>A sizable CLRFormBase (the base itself is one).</summary>
        class SizableForm : CLRFormBase
        {
        }

        [Fact]
        public void FocusLimitsControlReportsSortedLimitsAndHasTheFormsTick()
        {
            UiThread.Run(delegate
            {
                using (FocusLimitsForm form = new FocusLimitsForm())
                {
                    FocusLimitsCtrl ctrl = (FocusLimitsCtrl)form.Controls["focusLimitsCtrl"];
                    Assert.NotNull(ctrl.TickImage);
                    FocusLimitEventArgs last = null;
                    ctrl.OnFocusLimitChanged += delegate(object sender, FocusLimitEventArgs e) { last = e; };
                    // With the other limit at 15, as the test expects, setting Limit1 to 18 raises
                    // the event with Min 15 and Max 18.
                    ctrl.Limit1 = 18.0;
                    Assert.Equal(15.0, last.Min);
                    Assert.Equal(18.0, last.Max);
                }
            });
        }

        [Fact]
        public void ChartDrawsItsDataIntoABitmap()
        {
            UiThread.Run(delegate
            {
                using (Bitmap bmp = DrawChart(new float[] { 0, 1, 4, 9 }))
                {
                    // Samples every second pixel in both directions and counts the dark ones; more
                    // than 50 dark samples means something was drawn.
                    int nDark = 0;
                    for (int x = 0; x < bmp.Width; x += 2)
                        for (int y = 0; y < bmp.Height; y += 2)
                            if (bmp.GetPixel(x, y).GetBrightness() < 0.5f)
                                nDark++;
                    Assert.True(nDark > 50);
                }

                // a flat series, whose values give the axis no range, is a solid line across the
                // plot (75..375 by 50..250 here), between the dashed grid lines
                using (Bitmap bmp = DrawChart(new float[] { 3, 3, 3, 3 }))
                {
                    int nSolidRows = 0;
                    // Rows 52 to 248 and columns 77 to 373 stay two pixels inside the plot edges.
                    // A row counts only if every pixel from 77 up to 374 is dark, so a dashed grid
                    // line, broken by light gaps, never counts and only the flat data line can.
                    for (int y = 52; y < 249; y++)
                    {
                        int x = 77;
                        while (x < 374 && bmp.GetPixel(x, y).GetBrightness() < 0.5f)
                            x++;
                        if (x == 374)
                            nSolidRows++;
                    }
                    Assert.True(nSolidRows > 0);
                }
            });
        }

        /// <summary>A 400 by 300 chart of four values against x = 0, 1, 2, 3.</summary>
        private static Bitmap DrawChart(float[] ys)
        {
            using (ChartCtrl chart = new ChartCtrl())
            {
                // The bitmap is returned for the caller to dispose; only the chart is disposed
                // here.
                Bitmap bmp = new Bitmap(400, 300);
                chart.Size = bmp.Size;
                chart.SetXYData(new float[] { 0, 1, 2, 3 }, ys, true);
                chart.DrawToBitmap(bmp, new Rectangle(Point.Empty, bmp.Size));
                return bmp;
            }
        }

        [Fact]
        public void SelfTestLogGetsOneRowPerRunNewestFirst()
        {
            string strFile = Path.Combine(Path.GetTempPath(), "RadarUI-selftest-" + Guid.NewGuid() + ".html");
            try
            {
                WriteRun(strFile, ClrError.NoError, false);
                WriteRun(strFile, ClrError.NoError, true);
                string strHtml = File.ReadAllText(strFile);
                // The first run is not cancelled and the second is, so "Cancelled" appearing
                // before "Passed" shows that the newer row is written above the older one.
                int nCancelled = strHtml.IndexOf(">Cancelled<");
                int nPassed = strHtml.IndexOf(">Passed<");
                Assert.True(nCancelled > 0 && nPassed > 0);
                Assert.True(nCancelled < nPassed);
            }
            finally
            {
                // The temporary file is deleted even when an assertion fails.
                File.Delete(strFile);
            }
        }

        private static void WriteRun(string strFile, ClrError err, bool bCancel)
        {
            // A finished run with the given cancel flag and error. Each statistic is given at
            // least one value before the log is written.
            SelfTestStatusEventArgs e = new SelfTestStatusEventArgs("done", SelfTest.State.Finished, bCancel, false, err);
            e.Constants = new SelfTestConstants();
            e.MirrorRangeStat = new Ralronix.CLR.MathLibCS.AsiStat();
            e.MirrorRangeStat.AddValue(0.00001);
            e.MirrorRangeStat.AddValue(0.00002);
            e.MirrorQualityStat = new Ralronix.CLR.MathLibCS.AsiStat();
            e.MirrorQualityStat.AddValue(90);
            e.RefArmLength = 0.1;
            e.RefArmQuality = 90;
            SelfTestLogFile log = new SelfTestLogFile(new Ralronix.CLR.Comm.Session());
            log.Results = e;
            log.LogfileName = strFile;
            log.LogfileTitle = "Self Test";
            // UpdateLogFile must report success for each call; the second call works on the file
            // the first one created.
            Assert.True(log.UpdateLogFile());
        }
    }
}
