/*
 * Lists a 2D menu's items by name and waits for one choice, which comes either from the list
 * (button or double-click) or from the menu's own Selected event. A choice stores the name in the
 * public selection field and closes the dialog with OK. Cancel or Escape close it with Cancel.
 * Every exit goes through ReleaseMenu, so callers read selection after the dialog returns.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Obratec.DataBinding;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Projection;
using Obratec.CoreLaser.Projection.Projection2D.Controls;

namespace MiraTro
{
	/// <summary>
	/// Form for choosing an item from a projected 2D menu.
	/// </summary>
	public class Projected2DMenuForm : System.Windows.Forms.Form
	{
		Menu2D              activeMenu;
		ProjectorSet        pSet;
		public  string      selection;

		private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.ListView iconIDListView;
        private System.Windows.Forms.Button selectAndCloseButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.ColumnHeader selectionID;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

		public Projected2DMenuForm(Menu2D menu, ProjectorSet _pSet, string title)
		{
			InitializeComponent();

			activeMenu	= menu;
			pSet		= _pSet;

			labelTitle.Text 	= title;
			// Starts empty, so a cancelled dialog leaves "" for the caller.
			selection       	= "";   

			// EndUpdate sits in finally, so redrawing resumes even if reading the menu throws. Any
			// exception is swallowed, and the list keeps the items added before it.
			iconIDListView.BeginUpdate();
			iconIDListView.Items.Clear();
			try
			{
				for(int i=0; i<menu.Count; i++)
				{
					string idText = menu[i].Name;
				
					ListViewItem item = iconIDListView.Items.Add(idText);
					// Tag holds the same name as the text, and both list handlers read the result
					// from Tag.
					item.Tag = idText;  // needs the human readable value not the icon name
				}
			}
			catch (Exception) { }
			finally
			{
				iconIDListView.EndUpdate();
			}

	
			// Subscribed only after the list is filled.
			activeMenu.Selected	+= EventHandlerShim.Create(new EventHandler(OnMenuSelected));
		}

		#region Private Methods

		/// <summary>
		/// End projecting the menu.
		/// </summary>
		/// <param name="dlgOK">Close because OK button was pressed (used to determine dialog result)</param>
		void ClearAndClose(bool dlgOK)
		{
			// The menu is released first, and setting DialogResult on a modal form also ends it.
			// When OnFormClosed later calls ReleaseMenu again, it finds the field null and does
			// nothing.
			ReleaseMenu();

			if (dlgOK)
				DialogResult = DialogResult.OK;
			else
				DialogResult = DialogResult.Cancel;
			
			Close();
		}

		/// <summary>
		/// Stop the projected menu and release it; a later call does nothing.
		/// </summary>
		void ReleaseMenu()
		{
			if (activeMenu != null)
			{
				// The handler is removed before Dispose and the field is nulled afterward, so this
				// block runs at most once.
				activeMenu.Selected -= EventHandlerShim.Create(new EventHandler(OnMenuSelected));
				activeMenu.Dispose();
				activeMenu = null;
			}
		}

		/// <summary>
		/// Release the menu however the form was closed.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// This also covers closing by the window's close box, which bypasses ClearAndClose.
			ReleaseMenu();
			base.OnFormClosed(e);
		}

		
		/// <summary>
		/// The menu was selected.  Note (if it has an I.D.)
		/// </summary>
		/// <param name="sender">IMenu.Selected</param>
		/// <param name="e">null</param>
		protected virtual void OnMenuSelected(object sender, EventArgs e)
		{
			IMenu2D menuSender = sender as IMenu2D;
			selection = menuSender.SelectedIconName;
	
			ClearAndClose(true);
		}
		#endregion

		#region Event handling methods
		private void selectAndCloseButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// With no row selected, a message is shown and the form stays open.
				if (iconIDListView.SelectedItems.Count > 0)
				{
					// get the ID from the tag field
					selection = iconIDListView.SelectedItems[0].Tag as string;
					ClearAndClose(true);
				}
				else
				{
					MessageBox.Show("Please select a value to return.");
				}
			}
			catch (Exception) {}
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			ClearAndClose(false);
		}

		private void Projected2DMenuForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
            // KeyPreview is set in InitializeComponent, so the form sees Escape even while the
            // list or a button has focus.
            if (e.KeyCode.ToString() == "Escape")
				ClearAndClose(false);
		}

		private void iconIDListView_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if (iconIDListView.SelectedItems.Count > 0)
				{
					// get the ID from the tag field
					selection = iconIDListView.SelectedItems[0].Tag as string;
					ClearAndClose(true);
				}
				else
				{
					MessageBox.Show("Please select an ID to return.");
				}
			}
			catch (Exception) {}
		}
		#endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only designer components are disposed here; the menu is released through
            // OnFormClosed.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Projected2DMenuForm));
            this.labelTitle = new System.Windows.Forms.Label();
            this.iconIDListView = new System.Windows.Forms.ListView();
            this.selectionID = new System.Windows.Forms.ColumnHeader();
            this.selectAndCloseButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new System.Drawing.Point(12, 9);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(86, 16);
            this.labelTitle.TabIndex = 0;
            this.labelTitle.Text = "Menu Items";
            // 
            // iconIDListView
            // 
            this.iconIDListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.selectionID});
            this.iconIDListView.FullRowSelect = true;
            this.iconIDListView.HideSelection = false;
            this.iconIDListView.Location = new System.Drawing.Point(12, 37);
            this.iconIDListView.Name = "iconIDListView";
            this.iconIDListView.Size = new System.Drawing.Size(209, 168);
            this.iconIDListView.TabIndex = 1;
            this.iconIDListView.UseCompatibleStateImageBehavior = false;
            this.iconIDListView.View = System.Windows.Forms.View.Details;
            this.iconIDListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.iconIDListView_MouseDoubleClick);
            // 
            // selectionID
            // 
            this.selectionID.Text = "Selection ID";
            this.selectionID.Width = 200;
            // 
            // selectAndCloseButton
            // 
            this.selectAndCloseButton.Location = new System.Drawing.Point(12, 216);
            this.selectAndCloseButton.Name = "selectAndCloseButton";
            this.selectAndCloseButton.Size = new System.Drawing.Size(118, 29);
            this.selectAndCloseButton.TabIndex = 2;
            this.selectAndCloseButton.Text = "Select And Close";
            this.selectAndCloseButton.UseVisualStyleBackColor = true;
            this.selectAndCloseButton.Click += new System.EventHandler(this.selectAndCloseButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(146, 216);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 29);
            this.cancelButton.TabIndex = 3;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // Projected2DMenuForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(233, 261);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.selectAndCloseButton);
            this.Controls.Add(this.iconIDListView);
            this.Controls.Add(this.labelTitle);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "Projected2DMenuForm";
            this.Text = "Projecting 2D Menu";
            this.TopMost = true;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Projected2DMenuForm_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

	}
}
