using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Ralronix.CLR.UI.ClrCtrls
{
    internal class AboutForm : CLRFormBase
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ListView listViewAsms;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.ColumnHeader columnHeader6;
        private System.Windows.Forms.ColumnHeader columnHeader7;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblCopyright;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblEmbeddedSoftwareVersion;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnEULA;

        public AboutForm()
        {
            InitializeComponent();
        }

        private void AboutForm_Load(object sender, EventArgs e)
        {
            // The designer text carries 9999 as the end year, so the current year is put in its
            // place at run time.
            lblCopyright.Text = lblCopyright.Text.Replace("9999", DateTime.Now.Year.ToString());
            Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly thisAsm in asms)
            {
                if (!thisAsm.GlobalAssemblyCache)
                {
                    string strPath = thisAsm.Location;
                    AssemblyName asmName = new AssemblyName(thisAsm.FullName);
                    // Assemblies whose upper-cased name contains this marker are left out of the
                    // list.
                    if (asmName.Name.ToUpper().Contains("MSVCM80"))
                        continue;

                    string name = asmName.Name;
                    string version = asmName.Version.ToString();
                    // The Module column shows only the first module's file name.
                    string module = thisAsm.GetModules()[0].Name;
                    string runtimeVer = thisAsm.ImageRuntimeVersion;
                    ListViewItem item = listViewAsms.Items.Add(name);
                    item.SubItems.Add(version);
                    item.SubItems.Add(module);
                    item.SubItems.Add(runtimeVer);
                }
            }

            // _controller stays null unless it is set through the base Controller property;
            // without a connected session the label keeps its designer text "Not Connected".
            if ((null != _controller) && (_controller.Session.Connection.Connected))
            {
                string strMsg = "";
                Comm.TxnVersion ver = _controller.Session.Version;
                if (null == ver)
                {
                    strMsg = ClrUI.GetLocalStr("UnknownVersion");
                }
                else
                {
                    string strType = ClrUI.GetLocalStr(ver.VerType.ToString());
                    // For example, major 2, minor 1 and revision 7 give "2.1.7" followed by the
                    // localized name of the version type.
                    strMsg = String.Format("{0}.{1}.{2} {3}", ver.MajorVersion, ver.MinorVersion, ver.Revision, strType);
                }
                lblEmbeddedSoftwareVersion.Text = strMsg;
            }

            // Sets the first column widths once the list is filled; the handler ignores its
            // arguments, so null is passed.
            listViewAsms_Resize(null, EventArgs.Empty);
        }

        private void listViewAsms_Resize(object sender, EventArgs e)
        {
            foreach (ColumnHeader hdr in listViewAsms.Columns)
            {
                // At the designer width of 443, integer division gives 443 / 4 = 110, so each of
                // the four columns becomes 108 pixels wide.
                hdr.Width = listViewAsms.Width / 4 - 2;
            }
        }

        private void btnEULA_Click(object sender, EventArgs e)
        {
            EulaForm form = new EulaForm();
            form.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// btnClose carries DialogResult.OK and is both AcceptButton and CancelButton, so Enter and
        /// Esc close the dialog as well.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.listViewAsms = new System.Windows.Forms.ListView();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.label3 = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblEmbeddedSoftwareVersion = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.btnEULA = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(35, 23);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(32, 32);
            this.pictureBox1.TabIndex = 15;
            this.pictureBox1.TabStop = false;
            // 
            // listViewAsms
            // 
            this.listViewAsms.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewAsms.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader4,
            this.columnHeader5,
            this.columnHeader6,
            this.columnHeader7});
            this.listViewAsms.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewAsms.Location = new System.Drawing.Point(18, 115);
            this.listViewAsms.Name = "listViewAsms";
            this.listViewAsms.Size = new System.Drawing.Size(443, 156);
            this.listViewAsms.TabIndex = 11;
            this.listViewAsms.UseCompatibleStateImageBehavior = false;
            this.listViewAsms.View = System.Windows.Forms.View.Details;
            this.listViewAsms.Resize += new System.EventHandler(this.listViewAsms_Resize);
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Name";
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Version";
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Module";
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Runtime Ver";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(98, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(100, 16);
            this.label3.TabIndex = 12;
            this.label3.Text = "Ralronix CLR.Net";
            // 
            // lblCopyright
            // 
            this.lblCopyright.Location = new System.Drawing.Point(98, 29);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(252, 16);
            this.lblCopyright.TabIndex = 13;
            this.lblCopyright.Text = "Copyright © Ralronix, Inc. 2003-9999";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(10, 99);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(112, 16);
            this.label1.TabIndex = 14;
            this.label1.Text = "Loaded Assemblies:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(98, 51);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(151, 15);
            this.label4.TabIndex = 16;
            this.label4.Text = "Embedded Software Version:";
            // 
            // lblEmbeddedSoftwareVersion
            // 
            this.lblEmbeddedSoftwareVersion.Location = new System.Drawing.Point(243, 51);
            this.lblEmbeddedSoftwareVersion.Name = "lblEmbeddedSoftwareVersion";
            this.lblEmbeddedSoftwareVersion.Size = new System.Drawing.Size(151, 15);
            this.lblEmbeddedSoftwareVersion.TabIndex = 17;
            this.lblEmbeddedSoftwareVersion.Text = "Not Connected";
            // 
            // btnClose
            // 
            this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnClose.Location = new System.Drawing.Point(201, 308);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 18;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            // 
            // btnEULA
            // 
            this.btnEULA.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.btnEULA.Location = new System.Drawing.Point(134, 277);
            this.btnEULA.Name = "btnEULA";
            this.btnEULA.Size = new System.Drawing.Size(216, 23);
            this.btnEULA.TabIndex = 19;
            this.btnEULA.Text = "View End User License Agreement...";
            this.btnEULA.UseVisualStyleBackColor = true;
            this.btnEULA.Click += new System.EventHandler(this.btnEULA_Click);
            // 
            // AboutForm
            // 
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(476, 343);
            this.Controls.Add(this.btnEULA);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblEmbeddedSoftwareVersion);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.listViewAsms);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(484, 293);
            this.Name = "AboutForm";
            this.ShowInTaskbar = false;
            this.Text = "About";
            this.Load += new System.EventHandler(this.AboutForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
