namespace Ralronix.Surveyor.Forms
{
    partial class SimpleFrameStatusForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblFrame = new System.Windows.Forms.Label();
            this.lblStatus = new System.Windows.Forms.Label();
            this.lblPosition = new System.Windows.Forms.Label();
            this.lblCaptured = new System.Windows.Forms.Label();
            this.timerCaptured = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblFrame
            // 
            this.lblFrame.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblFrame.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.lblFrame.Name = "lblFrame";
            this.lblFrame.Size = new System.Drawing.Size(100, 39);
            this.lblFrame.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblStatus
            // 
            this.lblStatus.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(90, 39);
            this.lblStatus.Text = "No data";
            this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblPosition
            // 
            this.lblPosition.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblPosition.Name = "lblPosition";
            this.lblPosition.Size = new System.Drawing.Size(240, 39);
            this.lblPosition.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblCaptured
            // 
            this.lblCaptured.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblCaptured.Name = "lblCaptured";
            this.lblCaptured.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // timerCaptured
            // 
            this.timerCaptured.Interval = 2000;
            this.timerCaptured.Tick += new System.EventHandler(this.timerCaptured_Tick);
            // 
            // SimpleFrameStatusForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(750, 39);
            this.Controls.Add(this.lblCaptured);
            this.Controls.Add(this.lblPosition);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.lblFrame);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SimpleFrameStatusForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SimpleFrameStatusForm_FormClosed);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblFrame;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Label lblPosition;
        private System.Windows.Forms.Label lblCaptured;
        private System.Windows.Forms.Timer timerCaptured;
    }
}
