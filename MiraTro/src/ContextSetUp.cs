/*
 * Dialog that lists each projector of a ProjectorSet and lets the user load parameters for, or
 * calibrate, the selected one. The constructor fills the list once, and each row stores its
 * ILaser2D in Tag. Both button handlers act on the first selected row through that laser's serial
 * number. A row's checkbox starts as the model's validity and changes after calibration: ticked on
 * success, cleared on failure unless a manual retry produces a valid model.
 */
using System;
using System.Windows.Forms;
using Obratec.CoreLaser.Lasers;
using Obratec.CoreLaser.Projection.Projection3D;

namespace MiraTro
{
    public partial class ContextSetUp : Form
    {
        #region Private Attributes

        ProjectorSet pSet;
        #endregion

        #region Constructor
        public ContextSetUp(ProjectorSet _pSet)
        {
            pSet = _pSet; 
            InitializeComponent();
            LoadProjectorList(projectorList);
        }
        #endregion

        protected void LoadProjectorList(ListView projectorList)
        {
            projectorList.BeginUpdate();
            projectorList.Items.Clear();

            for (int i = 0 ; i < pSet.Count ;i++)
            {
                var currentLaser = pSet[i].Laser2D;
                ListViewItem	item		= new ListViewItem(new string[]{currentLaser.SerialNumber, "N/A", "N/A"});
                // Applies the Celsius-to-Fahrenheit formula to match the column header; for
                // example, 25 becomes 25 × 1.8 + 32 = 77.
                double temperature = currentLaser.Temperature * 1.8 + 32.0;
                item.SubItems[1].Text = temperature.ToString();
                item.SubItems[2].Text = currentLaser.ManufactureDate.Date.ToString(); 
                // The checkbox reflects whether the projector model is valid, not a choice made by
                // the user.
                if (pSet[i].Model.Valid)
                {
                    item.Checked=true;
                }
                else
                {
                    item.Checked=false;
                }
                // Both button handlers use the laser kept in Tag to find the serial number of the
                // selected row.
                item.Tag	= currentLaser;
                projectorList.Items.Add(item);
            }

            foreach (ColumnHeader column in projectorList.Columns)
                column.Width	= -2;

            projectorList.EndUpdate();
        }

        private void LoadParams_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            // With no row selected, the click does nothing beyond showing the wait cursor.
            if (projectorList.SelectedItems.Count > 0)
            {
                ILaser2D currentLaser = projectorList.SelectedItems[0].Tag as ILaser2D;
                string serialNum = currentLaser.SerialNumber;

                // select the parameter file
                OpenFileDialog	dialog	= new OpenFileDialog();
                // Suggests a file named after the serial number with the .cal extension.
                dialog.FileName			= serialNum + ".cal";
                dialog.Filter			= "Laser Parameter Files (*.cal)|*.cal|All files (*.*)|*.*";
                dialog.FilterIndex		= 1;
                dialog.RestoreDirectory	= true;
                dialog.Title			= string.Format("Select parameter file for laser {0}", serialNum);

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // The load result is not checked, and the row's checkbox is left as it was.
                    pSet.LoadLaserParameters(serialNum, System.IO.Path.GetFullPath(dialog.FileName));
                }
            }
        }

        private void Calibrate_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            if (projectorList.SelectedItems.Count > 0)
            {
                ILaser2D selectedLaser = projectorList.SelectedItems[0].Tag as ILaser2D;
                string	serialNum = selectedLaser.SerialNumber;
                // select the calibration file
                OpenFileDialog	dialog	= new OpenFileDialog();
                dialog.FileName			= serialNum + ".cal";
                dialog.Filter			= "Laser Calibration Files (*.cal)|*.cal|All files (*.*)|*.*";
                dialog.FilterIndex		= 1;
                dialog.RestoreDirectory	= true;
                dialog.Title			= string.Format("Select calibration file for laser {0}", serialNum);

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    string messageText = "";
                    bool checkedIt = false;

                    if (!pSet.CalibrateProjector(serialNum, System.IO.Path.GetFullPath(dialog.FileName) ,false,ref messageText))
                    {
                        // The row is unchecked first, so it stays unchecked if the user declines
                        // the retry or the retry fails.
                        projectorList.SelectedItems[0].Checked			= false;

                        if (MessageBox.Show(messageText + "\nDo you want to try again?", "Calibration Error",  MessageBoxButtons.YesNo, MessageBoxIcon.Question)== DialogResult.Yes)
                        {
                            string locationName		= "";
                            bool locationCancelled	= false;
                            // The retry goes through manual target location. The row is ticked
                            // only if that form reports success and the model for this serial
                            // number is now valid.
                            if (pSet.PopManualTargetLocationForm(serialNum, ref locationName, ref locationCancelled) && pSet[serialNum].Model.Valid)
                                        checkedIt=true;
                        }
                    }
                    else
                    {
                        checkedIt=true;
                    }

                    // checkedIt is true after a direct calibration success or a successful manual
                    // retry.
                    if(checkedIt)
                    {
                        projectorList.SelectedItems[0].Checked = true;
                        // The sound is only a cue, and a failure to play it is ignored. It is loaded
                        // here, so a missing file throws inside the try and not on a pool thread.
                        try
                        {
                            System.Media.SoundPlayer player=new System.Media.SoundPlayer("c:\\Windows\\Media\\ding.wav");
                            player.Load();
                            player.Play();
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
            }
        }

    }
}
