/*
 * Hosts the calibration pages in a panel beside a tree with one node per page, in the order the
 * constructor adds them, and keeps exactly one page visible. Each page change, from Next, Prev or
 * the tree, goes through Activate. Activate lets the old page veto the change, tells it whether
 * the change commits, hides it, and then shows and prepares the new page. Only Next commits; Prev
 * and the tree move without committing.
 */
using System;
using System.Windows.Forms;
using Ralronix.CLR.UI.ClrSoftware;

namespace Ralronix.CLR.UI.ClrCtrls
{
    /// <summary>
    /// Calibration wizard: one CalCtrl page per section of the CalibrationData, listed in a tree.
    /// Next asks the page (OnNextClicked), commits it (OnDeactivating/OnDeactivated with true)
    /// and activates the following one; Prev and the tree change page without committing.
    /// </summary>
    internal class CalibrationForm : CLRFormBase
    {
        internal System.Windows.Forms.Button btnNext;
        internal System.Windows.Forms.Button btnPrev;
        internal System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.TreeView treePages;
        private System.Windows.Forms.Panel panelPage;
        private System.Windows.Forms.Label lblDescription;

        /// <summary>
        /// All pages share this one object; each page gets its own section of it in AddPage.
        /// </summary>
        private CalibrationData _data = new CalibrationData();
        /// <summary>
        /// Null until the Load handler activates the first page.
        /// </summary>
        private CalTreeNode _current;

        public CalibrationForm()
        {
            InitializeComponent();

            // The order of these calls sets the tree order and the Next/Prev order.
            AddPage("Settings", _data.Settings, new CalSettingsCtrl());
            AddPage("Linearization", _data.Linearization, new CalSectionCtrl("Confirm that the instrument's linearization is done."));
            AddPage("Environment", _data.Environment, new CalSectionCtrl("Confirm the environment at the start of the calibration."));
            AddPage("Measurements", _data.Measurements, new CalMeasurementsCtrl());
            AddPage("Ending Environment", _data.EndingEnvironment, new CalSectionCtrl("Confirm the environment at the end of the calibration."));
            AddPage("Calculation", _data.Calculation, new CalCalculationCtrl());
        }

        internal CalibrationData CalibrationData
        {
            get { return _data; }
        }

        private void AddPage(string strName, CalData calData, CalCtrl calCtrl)
        {
            // The data and tree node are attached before OnInitialized, so the page can use them
            // there.
            calCtrl.CalData = calData;
            calCtrl.Dock = DockStyle.Fill;
            // Hidden until Activate shows it, because all pages share the panel.
            calCtrl.Visible = false;
            panelPage.Controls.Add(calCtrl);
            CalTreeNode node = new CalTreeNode(strName, calData, calCtrl);
            calCtrl.TreeNode = node;
            treePages.Nodes.Add(node);
            calCtrl.OnInitialized();
        }

        private bool Activate(CalTreeNode node, bool bCommit)
        {
            if (_current != null)
            {
                // Returning false from OnDeactivating keeps the old page, so the node is not
                // selected and the caller can cancel the tree selection.
                if (!_current.CalCtrl.OnDeactivating(bCommit))
                    return false;
                _current.CalCtrl.OnDeactivated(bCommit);
                _current.CalCtrl.Visible = false;
            }
            // _current is set before SelectedNode changes below, so the BeforeSelect that this
            // raises sees e.Node equal to _current and does not activate again.
            _current = node;
            _current.CalCtrl.Visible = true;
            lblDescription.Text = _current.CalCtrl.Description;
            // With the six pages added in the constructor, index 0 disables Prev and index 5
            // disables Next.
            btnPrev.Enabled = node.Index > 0;
            btnNext.Enabled = node.Index < treePages.Nodes.Count - 1;
            _current.CalCtrl.OnActivating();
            treePages.SelectedNode = node;
            return true;
        }

        private void CalibrationForm_Load(object sender, EventArgs e)
        {
            Activate((CalTreeNode)treePages.Nodes[0], false);
        }

        private void treePages_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            // A click in the tree moves without committing and is cancelled when the current page
            // refuses to leave.
            if (e.Node != _current && !Activate((CalTreeNode)e.Node, false))
                e.Cancel = true;
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // The page can refuse the move in OnNextClicked; otherwise the move commits the
            // current page.
            if (_current.CalCtrl.OnNextClicked() && _current.NextNode != null)
                Activate((CalTreeNode)_current.NextNode, true);
        }

        private void btnPrev_Click(object sender, EventArgs e)
        {
            if (_current.PrevNode != null)
                Activate((CalTreeNode)_current.PrevNode, false);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Close is also the form's CancelButton, so Escape closes the form; the Load event
        /// activates the first page.
        /// </summary>
        private void InitializeComponent()
        {
            this.treePages = new System.Windows.Forms.TreeView();
            this.panelPage = new System.Windows.Forms.Panel();
            this.lblDescription = new System.Windows.Forms.Label();
            this.btnPrev = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // treePages
            // 
            this.treePages.HideSelection = false;
            this.treePages.Location = new System.Drawing.Point(12, 12);
            this.treePages.Name = "treePages";
            this.treePages.Size = new System.Drawing.Size(150, 330);
            this.treePages.TabIndex = 0;
            this.treePages.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.treePages_BeforeSelect);
            // 
            // lblDescription
            // 
            this.lblDescription.Location = new System.Drawing.Point(174, 12);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(400, 30);
            this.lblDescription.TabIndex = 1;
            // 
            // panelPage
            // 
            this.panelPage.Location = new System.Drawing.Point(174, 45);
            this.panelPage.Name = "panelPage";
            this.panelPage.Size = new System.Drawing.Size(400, 297);
            this.panelPage.TabIndex = 2;
            // 
            // btnPrev
            // 
            this.btnPrev.Location = new System.Drawing.Point(337, 352);
            this.btnPrev.Name = "btnPrev";
            this.btnPrev.Size = new System.Drawing.Size(75, 23);
            this.btnPrev.TabIndex = 3;
            this.btnPrev.Text = "< Prev";
            this.btnPrev.UseVisualStyleBackColor = true;
            this.btnPrev.Click += new System.EventHandler(this.btnPrev_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(418, 352);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 4;
            this.btnNext.Text = "Next >";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(499, 352);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 5;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // CalibrationForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(586, 387);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnPrev);
            this.Controls.Add(this.panelPage);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.treePages);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "CalibrationForm";
            this.ShowInTaskbar = false;
            this.Text = "Calibration";
            this.Load += new System.EventHandler(this.CalibrationForm_Load);
            this.ResumeLayout(false);
        }
    }
}
