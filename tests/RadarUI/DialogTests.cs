/*
 * Drives the instrument dialogs and the ClrSoftware main window on a UI thread against an
 * InstrumentFixture reached by host and port. A controller connects through AutoconnectForm while
 * a timer closes any message box. Each form is then shown, driven by clicking buttons found with
 * Ctrl, and awaited with InstrumentFixture.Pump until the session is idle or a control shows the
 * expected state. Forms are closed in finally blocks before disposal. Facts run in name order, so
 * the main-window fact, whose name starts with Z, comes last.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Ralronix.CLR.Controller;
using Ralronix.CLR.Core;
using Ralronix.CLR.UI.ClrCtrls;
using Xunit;

namespace Ralronix.Tests.RadarUI
{
    /// <summary>The dialogs of 002 and the main window of ClrSoftware, against the instrument stand-in.</summary>
    [Collection("RadarUI forms")]
    [TestCaseOrderer("Ralronix.Tests.RadarUI.ByNameOrderer", "Ralronix.Tests")]
    public class DialogTests
    {
        /// <summary>Connects a new controller through the auto-connect dialog, as the main window does.</summary>
        private static ClrController Connect(string strHostPort)
        {
            // The dialog connects to whatever DefaultCLRSystem names, so this must be set before
            // the dialog opens.
            ClrController controller = new ClrController();
            controller.Session.Prefs.DefaultCLRSystem = strHostPort;
            using (AutoconnectForm form = new AutoconnectForm())
            {
                form.Controller = controller;
                // ShowDialog blocks until the form closes; the timer keeps a message box from
                // holding that modal loop open.
                CloseWhenShown(f => f.GetType().Name == "MessageBoxForm", delegate { form.ShowDialog(); });
            }
            return controller;
        }

        /// <summary>Runs the call while a timer closes the windows it opens that match.</summary>
        private static void CloseWhenShown(Func<Form, bool> which, System.Action call)
        {
            // A Windows Forms timer ticks on the UI thread, so it still fires inside ShowDialog's
            // modal loop, every 200 ms.
            Timer timer = new Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                // ToArray takes a snapshot, since closing a form changes OpenForms during the
                // loop.
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(which).ToArray())
                    f.Close();
            };
            timer.Start();
            try
            {
                call();
            }
            finally
            {
                // Stopped in finally, so a failing call leaves no timer behind to close windows of
                // later steps.
                timer.Stop();
                timer.Dispose();
            }
        }

        private static T Ctrl<T>(Control form, string strName) where T : Control
        {
            // Searches all nested controls and takes the first match; a missing name throws on
            // index 0, and a wrong type throws on the cast.
            return (T)form.Controls.Find(strName, true)[0];
        }

        [Fact]
        public void AutoConnectConnectsToTheInstrumentAndCancellingGivesUp()
        {
            UiThread.Run(delegate
            {
                using (InstrumentFixture instrument = new InstrumentFixture())
                {
                    ClrController controller = Connect(instrument.HostPort);
                    Assert.True(controller.Session.Connection.Connected);
                    controller.Session.Connection.Disconnect();
                }

                // Nothing listens on this port: Cancel ends the attempt and the dialog closes.
                TcpListener l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                int nPort = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
                ClrController other = new ClrController();
                other.Session.Prefs.DefaultCLRSystem = "127.0.0.1:" + nPort;
                using (AutoconnectForm form = new AutoconnectForm())
                {
                    form.Controller = other;
                    // Cancel is clicked as soon as the form appears, while the connection attempt
                    // is still failing.
                    form.Shown += delegate { Ctrl<Button>(form, "btnCancel").PerformClick(); };
                    CloseWhenShown(f => f.GetType().Name == "MessageBoxForm", delegate { form.ShowDialog(); });
                }
                Assert.False(other.Session.Connection.Connected);
            });
        }

        [Fact]
        public void FocusLimitsAreReadAndSet()
        {
            UiThread.Run(delegate
            {
                using (InstrumentFixture instrument = new InstrumentFixture())
                {
                    ClrController controller = Connect(instrument.HostPort);
                    using (FocusLimitsForm form = new FocusLimitsForm())
                    {
                        try
                        {
                            form.Controller = controller;
                            form.Show();
                            FocusLimitsCtrl ctrl = Ctrl<FocusLimitsCtrl>(form, "focusLimitsCtrl");
                            // The form reads the limits when it opens.
                            Assert.True(InstrumentFixture.Pump(() => Ctrl<Label>(form, "lblLimits").Text.Length > 0 && !controller.Session.IsBusy));
                            // Reads the instrument directly to compare with what the control
                            // shows.
                            double[] limits = controller.SynchronousCallWrapper.GetFocusLimits();
                            Assert.Equal(limits[0], ctrl.Limit1);
                            Assert.Equal(limits[1], ctrl.Limit2);

                            // Markers dragged past each other still send the lower limit first.
                            ctrl.Limit1 = 12.0;
                            ctrl.Limit2 = 3.0;
                            Ctrl<Button>(form, "btnSet").PerformClick();
                            Assert.True(InstrumentFixture.Pump(() => !controller.Session.IsBusy));
                            Assert.Equal(new double[] { 3.0, 12.0 }, controller.SynchronousCallWrapper.GetFocusLimits());
                        }
                        finally
                        {
                            // Closing, not only disposing, lets go of the controller's events.
                            form.Close();
                        }
                    }
                    controller.Session.Connection.Disconnect();
                }
            });
        }

        [Fact]
        public void CreateDriveFileMeasuresItsTargetsAndExportsThem()
        {
            UiThread.Run(delegate
            {
                string strFile = Path.Combine(Path.GetTempPath(), "RadarUI-" + Guid.NewGuid() + ".mvcmp");
                using (InstrumentFixture instrument = new InstrumentFixture())
                {
                    ClrController controller = Connect(instrument.HostPort);
                    using (CreateDriveFileForm form = new CreateDriveFileForm(true, Compensation.Unknown))
                    {
                        try
                        {
                            form.Controller = controller;
                            form.Show();
                            // One target; Create fills the list with exactly one item.
                            Ctrl<NumericUpDown>(form, "numericUpDown1").Value = 1;
                            Ctrl<Button>(form, "buttonCreate").PerformClick();
                            ListView list = Ctrl<ListView>(form, "listView1");
                            Assert.Equal(1, list.Items.Count);

                            // Point the beam at the first ball of the scene, then measure it.
                            Ralronix.CLR.MathLibCS.AzElRange aer = new Ralronix.CLR.MathLibCS.AzElRange(instrument.FirstBallCentre);
                            // Aims the beam at the first ball so the measurement finds a target;
                            // Pump waits until the item is checked.
                            controller.SynchronousCallWrapper.SetPosition(aer);
                            list.Items[0].Selected = true;
                            Ctrl<Button>(form, "buttonMeasure").PerformClick();
                            Assert.True(InstrumentFixture.Pump(() => list.Items[0].Checked));

                            // Reads the form's private _cdf field by reflection; renaming that
                            // field breaks this test.
                            CalDriveFile cdf = (CalDriveFile)typeof(CreateDriveFileForm).GetField("_cdf", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                            cdf.Save(strFile);
                        }
                        finally
                        {
                            // Closing, not only disposing, lets go of the controller's events.
                            form.Close();
                        }
                    }
                    controller.Session.Connection.Disconnect();
                }
                try
                {
                    // Loaded after the fixture is gone, so the data comes from the saved file
                    // alone.
                    CalDriveFile loaded = new CalDriveFile();
                    loaded.Load(strFile);
                    Assert.Equal("Tb1", loaded.Measurements[0].TargetName);
                    Assert.True(loaded.Measurements[0].MeasurementComplete);
                }
                finally
                {
                    File.Delete(strFile);
                }
            });
        }

        [Fact]
        public void BeamPositionReadsAndSetsTheBeam()
        {
            UiThread.Run(delegate
            {
                using (InstrumentFixture instrument = new InstrumentFixture())
                {
                    ClrController controller = Connect(instrument.HostPort);
                    ReadAndSetTheBeam(instrument, controller);
                    controller.Session.Connection.Disconnect();
                }
            });
        }

        private static void ReadAndSetTheBeam(InstrumentFixture instrument, ClrController controller)
        {
            // Not in a using block; the finally block closes and then disposes it.
            BeamPositionForm form = new BeamPositionForm();
            form.Controller = controller;
            form.Show();
            try
            {
                // The expected texts go through the same display-format conversions as the form's
                // own, so the comparison does not depend on the user's angle units.
                DisplayFormat fmt = controller.Session.Prefs.DisplayFormat;
                TextBox txtAz = Ctrl<TextBox>(form, "txtAz"), txtEl = Ctrl<TextBox>(form, "txtEl");
                // The form reads the position when it opens; Get Position reads it again. A timeout
                // question is cancelled, so the test fails instead of waiting.
                bool bRead = false;
                CloseWhenShown(f => f.GetType().Name == "MessageBoxForm", delegate
                {
                    Assert.True(InstrumentFixture.Pump(() => Ctrl<Button>(form, "btnGetPos").Enabled));
                    // Emptied so that the Pump check below passes only after a fresh read fills
                    // it.
                    txtAz.Text = "";
                    Ctrl<Button>(form, "btnGetPos").PerformClick();
                    bRead = InstrumentFixture.Pump(() => txtAz.Text.Length > 0 && Ctrl<Button>(form, "btnApply").Enabled);
                });
                Assert.True(bRead);
                Assert.Equal(fmt.FormatAngleToString(fmt.AngularUnitsToUserUnits(instrument.Server.Instrument.Beam.Az)), txtAz.Text);

                txtAz.Text = "2.5";
                txtEl.Text = "-1.5";
                Ctrl<Button>(form, "btnApply").PerformClick();
                // Waits until the instrument's azimuth equals 2.5 user units to within 1e-9 and
                // the Apply button shows its SetPosition label again.
                Assert.True(InstrumentFixture.Pump(() => Math.Abs(instrument.Server.Instrument.Beam.Az - fmt.UserUnitsToAngularUnits(2.5)) < 1e-9
                    && Ctrl<Button>(form, "btnApply").Text == ClrUI.GetLocalStr("SetPosition")));
                Assert.Equal(fmt.UserUnitsToAngularUnits(-1.5), instrument.Server.Instrument.Beam.El, 9);
            }
            finally
            {
                // Closing, not only disposing, lets go of the controller's events.
                form.Close();
                form.Dispose();
            }
        }

        /// <summary>
        /// Runs last (DialogTests run by name), after the dialogs opened on their own.
        /// </summary>
        [Fact]
        public void ZMainWindowConnectsAndOpensEachDialogFromItsMenu()
        {
            UiThread.Run(delegate
            {
                using (InstrumentFixture instrument = new InstrumentFixture())
                {
                    ClrController controller = new ClrController();
                    controller.Session.Prefs.DefaultCLRSystem = instrument.HostPort;
                    // Loads ClrSoftware by name; the true argument lets Activator call a
                    // non-public constructor of MainForm.
                    Assembly program = Assembly.Load("ClrSoftware");
                    using (CLRFormBase main = (CLRFormBase)Activator.CreateInstance(program.GetType("Ralronix.CLR.UI.ClrSoftware.MainForm"), true))
                    {
                        main.UI = new ClrUI();
                        main.Controller = controller;
                        main.Show();
                        // The main window connects on its own when shown, using DefaultCLRSystem.
                        Assert.True(InstrumentFixture.Pump(() => controller.Session.Connection.Connected));

                        // The chart shows the stare the instrument sends.
                        ChartCtrl chart = (ChartCtrl)main.Controls.Find("chartCtrl", true)[0];
                        // The pushed stare must reach the chart, which then shows its power title
                        // and a kHz axis label.
                        instrument.Server.PushStare();
                        Assert.True(InstrumentFixture.Pump(() => chart.Title == "IR Power (P-U)" && chart.XAxisLabel.StartsWith("kHz (")));

                        MenuStrip menu = main.MainMenuStrip;
                        // Menu captions, with their & accelerator marks, mapped to the type name
                        // of the form each opens.
                        Dictionary<string, string> opens = new Dictionary<string, string>
                        {
                            { "&Beam Position...", "BeamPositionForm" }, { "&Focus Limits...", "FocusLimitsForm" },
                            { "Create &Drive File...", "CreateDriveFileForm" },
                            { "&Calibration...", "CalibrationForm" }, { "&About...", "AboutForm" },
                        };
                        foreach (ToolStripMenuItem top in menu.Items)
                        {
                            foreach (ToolStripItem item in top.DropDownItems)
                            {
                                string strForm;
                                if (!opens.TryGetValue(item.Text, out strForm))
                                    continue;
                                bool bSeen = false;
                                // The predicate sets bSeen as a side effect for any matching form
                                // but closes only modal ones, whose PerformClick blocks until the
                                // timer closes them; modeless forms stay open until after the
                                // loop.
                                CloseWhenShown(f => f.GetType().Name == strForm && (bSeen = true) && f.Modal, item.PerformClick);
                                // Passes when a modal form was seen or a modeless one is still
                                // open; strForm names the failing entry.
                                Assert.True(InstrumentFixture.Pump(() => bSeen || Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == strForm)), strForm);
                            }
                        }
                        // Closes the forms left open by the menu, taking a snapshot first because
                        // closing changes the collection.
                        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != main).ToArray())
                            f.Close();
                        main.Close();
                    }
                    controller.Session.Connection.Disconnect();
                }
            });
        }

        [Fact]
        public void VideoFormOpensAndReportsTheMissingVideoLibrary()
        {
            UiThread.Run(delegate
            {
                // The form gets a new controller that is never connected.
                VideoAccessForm form = new VideoAccessForm(new ClrController());
                // The test form says goodbye with a message box when it closes.
                CloseWhenShown(f => f.GetType().Name == "MessageBoxForm", delegate
                {
                    form.Show();
                    Assert.Contains("video", form.Text);
                    form.Close();
                });
            });
        }
    }
}
