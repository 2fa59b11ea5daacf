/*
 * Base control for the pages of a calibration wizard hosted on a CalibrationForm. It carries the
 * page's CalData and tree node and exposes the host form's Next, Close and Prev buttons. It also
 * offers virtual hooks whose defaults return true or do nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Ralronix.CLR.UI;
using Ralronix.CLR.UI.ClrCtrls;


namespace Ralronix.CLR.UI.ClrCtrls
{
    internal partial class CalCtrl : ClrCtrlBase
    {
        #region Constructor
        public CalCtrl() {
            this.InitializeComponent();
        }
        #endregion

        #region Members
        CalTreeNode _treeNode;
        CalData _calData;
        #endregion

        #region Properties
        public virtual CalData CalData
        {
            get { return _calData; }
            set { _calData = value; }
        }
        public virtual CalTreeNode TreeNode
        {
            get{ return _treeNode; }
            set { _treeNode = value; }
        }
        /// <summary>
        /// Returns null when the control is not yet on a form; if the parent form is not a
        /// CalibrationForm, the cast throws.
        /// </summary>
        public Button NextButton
        {
            get { return this.ParentForm == null? null: ((CalibrationForm)this.ParentForm).btnNext; }
        }
        public Button CloseButton
        {
            get { return this.ParentForm == null ? null : ((CalibrationForm)this.ParentForm).btnClose; }
        }
        public Button PrevButton
        {
            get { return (this.ParentForm == null ? null : ((CalibrationForm)this.ParentForm).btnPrev); }
        }

        public virtual String Description
        {
            get { return "Description"; }
        }
        #endregion

        #region Methods
        public virtual void OnInitialized() { }
        public virtual bool OnDeactivating(bool bCommitting)
        {
            return true;
        }
        public virtual void OnDeactivated(bool bCommit)
        {
        }
        /// <summary>
        /// Needs the control to be on a form already, because NextButton is null otherwise and
        /// setting its Text throws. GetLocalStr returns the key itself when no CLRFormBase is found
        /// among the parents.
        /// </summary>
        public virtual void OnActivating()
        {
            NextButton.Text = GetLocalStr("NextArrow");
        }
        protected override void EnableOK(bool bEnable)
        {
            base.EnableOK(bEnable);
        }
        public virtual bool OnNextClicked()
        {
            return true;
        }
        #endregion
    }
}
