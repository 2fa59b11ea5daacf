namespace Ralronix.CLR.UI.ClrCtrls
{
    partial class AutoconnectForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutoconnectForm));
            this.lblAttemptingToConnect = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.lblRetry = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.timerAutoconnect = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblAttemptingToConnect
            // 
            this.lblAttemptingToConnect.AutoSize = true;
            this.lblAttemptingToConnect.Location = new System.Drawing.Point(12, 9);
            this.lblAttemptingToConnect.Name = "lblAttemptingToConnect";
            this.lblAttemptingToConnect.Size = new System.Drawing.Size(215, 13);
            this.lblAttemptingToConnect.TabIndex = 0;
            this.lblAttemptingToConnect.Text = "Attempting to connect to the CLR '{0}' at {1}";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(15, 35);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(424, 23);
            this.progressBar.TabIndex = 1;
            // 
            // lblRetry
            // 
            this.lblRetry.AutoSize = true;
            this.lblRetry.Location = new System.Drawing.Point(12, 68);
            this.lblRetry.Name = "lblRetry";
            this.lblRetry.Size = new System.Drawing.Size(72, 13);
            this.lblRetry.TabIndex = 2;
            this.lblRetry.Text = "Retry Number";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(188, 93);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // timerAutoconnect
            // 
            this.timerAutoconnect.Tick += new System.EventHandler(this.timerAutoconnect_Tick);
            // 
            // AutoconnectForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(451, 126);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblRetry);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.lblAttemptingToConnect);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AutoconnectForm";
            this.ShowInTaskbar = false;
            this.Text = "Autoconnect";
            this.Load += new System.EventHandler(this.AutoconnectForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblAttemptingToConnect;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Label lblRetry;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Timer timerAutoconnect;
    }
}
