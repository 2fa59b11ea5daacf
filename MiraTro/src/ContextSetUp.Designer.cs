namespace MiraTro
{
    partial class ContextSetUp
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContextSetUp));
            this.projectorList = new System.Windows.Forms.ListView();
            this.serialNum = new System.Windows.Forms.ColumnHeader();
            this.temperature = new System.Windows.Forms.ColumnHeader();
            this.mfcrDate = new System.Windows.Forms.ColumnHeader();
            this.LoadParams = new System.Windows.Forms.Button();
            this.Calibrate = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.statusLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // projectorList
            // 
            this.projectorList.CheckBoxes = true;
            this.projectorList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.serialNum,
            this.temperature,
            this.mfcrDate});
            this.projectorList.FullRowSelect = true;
            this.projectorList.HideSelection = false;
            this.projectorList.Location = new System.Drawing.Point(12, 12);
            this.projectorList.MultiSelect = false;
            this.projectorList.Name = "projectorList";
            this.projectorList.Size = new System.Drawing.Size(404, 224);
            this.projectorList.TabIndex = 0;
            this.projectorList.UseCompatibleStateImageBehavior = false;
            this.projectorList.View = System.Windows.Forms.View.Details;
            // 
            // serialNum
            // 
            this.serialNum.Text = "Serial Number";
            this.serialNum.Width = 101;
            // 
            // temperature
            // 
            this.temperature.Text = "Temperature (F)";
            this.temperature.Width = 98;
            // 
            // mfcrDate
            // 
            this.mfcrDate.Text = "Mfcr Date";
            this.mfcrDate.Width = 86;
            // 
            // LoadParams
            // 
            this.LoadParams.Location = new System.Drawing.Point(12, 242);
            this.LoadParams.Name = "LoadParams";
            this.LoadParams.Size = new System.Drawing.Size(107, 36);
            this.LoadParams.TabIndex = 1;
            this.LoadParams.Text = "Load Parameters";
            this.LoadParams.UseVisualStyleBackColor = true;
            this.LoadParams.Click += new System.EventHandler(this.LoadParams_Click);
            // 
            // Calibrate
            // 
            this.Calibrate.Location = new System.Drawing.Point(142, 242);
            this.Calibrate.Name = "Calibrate";
            this.Calibrate.Size = new System.Drawing.Size(126, 36);
            this.Calibrate.TabIndex = 2;
            this.Calibrate.Text = "Calibrate";
            this.Calibrate.UseVisualStyleBackColor = true;
            this.Calibrate.Click += new System.EventHandler(this.Calibrate_Click);
            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(323, 242);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(93, 36);
            this.okButton.TabIndex = 3;
            this.okButton.Text = "OK";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.statusLabel.Location = new System.Drawing.Point(125, 289);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(0, 13);
            this.statusLabel.TabIndex = 4;
            // 
            // ContextSetUp
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(428, 285);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.Calibrate);
            this.Controls.Add(this.LoadParams);
            this.Controls.Add(this.projectorList);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ContextSetUp";
            this.Text = "ContextSetUp";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView projectorList;
        private System.Windows.Forms.Button LoadParams;
        private System.Windows.Forms.Button Calibrate;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.ColumnHeader serialNum;
        private System.Windows.Forms.ColumnHeader mfcrDate;
        private System.Windows.Forms.ColumnHeader temperature;
        private System.Windows.Forms.Label statusLabel;
    }
}
