/*
 * Shows the license text from the string table in a read-only box; Close is both the accept and
 * the cancel button.
 */
using System;
using System.Windows.Forms;

namespace Ralronix.CLR.UI.ClrCtrls
{
    /// <summary>
    /// Shows the end user license agreement (string table entry EulaText), read-only.
    /// </summary>
    internal class EulaForm : Form
    {
        private System.Windows.Forms.TextBox txtEula;
        private System.Windows.Forms.Button btnClose;

        public EulaForm()
        {
            InitializeComponent();
            txtEula.Text = ClrUI.GetLocalStr("EulaText").Replace("\n", Environment.NewLine);
            // Puts the caret at the start so no text shows selected.
            txtEula.Select(0, 0);
        }

        private void InitializeComponent()
        {
            this.txtEula = new System.Windows.Forms.TextBox();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtEula
            // 
            this.txtEula.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEula.Location = new System.Drawing.Point(12, 12);
            this.txtEula.Multiline = true;
            this.txtEula.Name = "txtEula";
            this.txtEula.ReadOnly = true;
            this.txtEula.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtEula.Size = new System.Drawing.Size(460, 300);
            this.txtEula.TabIndex = 0;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point(397, 322);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // EulaForm
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(484, 357);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.txtEula);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EulaForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "End User License Agreement";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
