using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Obratec.Coordinates;
using Obratec.DataBinding;
using Obratec.CoreLaser.Calibration;
using Obratec.CoreLaser.Projection;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Projection.Text;
using Obratec.CoreLaser.Projection.Projection3D.Controls;

namespace MiraTro
{
/// <summary>
/// Form for choosing an item from a projected 3D menu.
/// </summary>
public class ProjectedMenuForm : System.Windows.Forms.Form
{
    private string              path;                   // Path to the projectedmenu.txt file for this system
    private Transform           xform;                  // The transform to be applied to the file.

    private Menu3D              activeMenu     = null;  //has to be a field since projected menu may actually be task bar menu
    private ProjectorSet        pSet;                   // Set of all the laser projectors being used.
    private ILaser3D            laser;			        // Laser this form is associated with
    private string              laserSerial;            // Serial number of actual laser
    /// <summary>
    /// Stays empty unless a choice closes the dialog with OK.
    /// </summary>
    public  string              selection;              // Id of selected icon from form.

    // Regular expression for pulling float/integer values from a string
    private static Regex numberExpression = new Regex(@"([\d.-]+)");

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.ListView iconIDList;
    private System.Windows.Forms.ColumnHeader selectionID;
    private System.Windows.Forms.Button selectButton;
    private System.Windows.Forms.Button cancelButton;
    public  System.Windows.Forms.Label laserName;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="_laser">Laser3D projecting this menu</param>
    /// <param name="_pSet">Set of projectors this projection is using</param>
    /// <param name="_laserSerial">Serial number of laser this is projecting with</param>
    /// <param name="_path">Path to projected menu to use for this unit</param>
    /// <param name="_xform">The laser projectors transform relative to the plate</param>
    /// <param name="simulation">True if projection should not occur, false otherwise</param>
    public ProjectedMenuForm(ILaser3D _laser, ProjectorSet _pSet, string _laserSerial, string _path, vtTransform _xform, bool simulation)
    {
        // When the file is missing the operator is told, the selection is empty and the result is
        // Cancel.
        if (!File.Exists(_path))
        {
            MessageBox.Show(string.Format("Could not find file {0}", _path), "No Menu File", MessageBoxButtons.OK, MessageBoxIcon.Error);
            selection = "";
            DialogResult = DialogResult.Cancel;
            Load += delegate { ClearAndClose(false); };
        }

        InitializeComponent();

        activeMenu  = null;
        pSet        = _pSet;
        laser		= _laser;
        laserSerial = _laserSerial;
        path        = _path;

        // Rotation is converted from degrees to radians and translation is divided by 12.0. For
        // example, a rotation of 90 becomes 1.5708 and a translation of 24 becomes 2.0.
        Coord3D        rotation        = new Coord3D(_xform.rotation.X, _xform.rotation.Y, _xform.rotation.Z);
        Coord3D        translation     = new Coord3D(_xform.translation.X, _xform.translation.Y, _xform.translation.Z);
        
        rotation        *= Math.PI / 180.0;
        translation     /= 12.0;
        xform           = new Transform(translation, rotation);
        selection       = "";

        // In simulation ProjectMenu is never called, so GetMenuIcons never runs: nothing is
        // projected and the on-screen list stays empty.
        if (!simulation) 
            ProjectMenu();
    }

    /// <summary>
    /// Builds the projected menu once; the null check keeps a second call from adding the icons
    /// again. Reading the file also fills the on-screen list.
    /// </summary>
    void ProjectMenu()
    {
        //Projected menu may already be task bar menu so check for it
		if (activeMenu == null)
        {
			// The cast yields null if the laser's menu is not a Menu3D, and the next line then
			// throws.
			activeMenu = (laser.GetProjectedMenu() as Menu3D);
			activeMenu.Origin = xform.Translation;
			activeMenu.Selected += EventHandlerShim.Create(new EventHandler(OnMenuSelected));

            activeMenu.ActivationTime = 0;
			activeMenu.AddRange(GetMenuIcons(path));
        }
    }

#region Private Methods

    /// <summary>
    /// End projecting the menu.
    /// </summary>
    /// <param name="dlgOK">Close because OK button was pressed (used to determine dialog result)</param>
    void ClearAndClose(bool dlgOK)
    {
        // The handler is removed and the menu disposed before the result is set.
        ReleaseMenu();

        if (dlgOK)
            DialogResult = DialogResult.OK;
        else
            DialogResult = DialogResult.Cancel;

        Close();
    }

    /// <summary>
    /// Stop the projected menu and release it. Because the field is then nulled, a later call
    /// does nothing.
    /// </summary>
    void ReleaseMenu()
    {
        if (activeMenu != null)
        {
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
        IMenu3D menuSender = sender as IMenu3D;
        selection = menuSender.SelectedIconName;
        // An empty icon name leaves the dialog open and waiting.
        if( selection.Length > 0 )
            ClearAndClose(true);
    }


    /// <summary>
    /// Create a 3D polygon from the next pointCount 3D points read from filestream.
    /// </summary>
    /// <param name="inputStream">File to read points from</param>
    /// <param name="pointCount">Number of points to read</param>
    /// <returns>3D polygon constructed from points and current transform parameters</returns>
    IPolygon3D GetPolygon(StreamReader inputStream, int pointCount)
    {
        // Each of the pointCount lines fills one slot. A line with fewer than three numbers leaves
        // its slot unset. An exception stops reading, so the rest of the polygon's lines stay in
        // the stream.
        Point3D[] points = new Point3D[pointCount];

        try
        {
            for (int index = 0; index < pointCount; index++)
	        {
                string str      = inputStream.ReadLine();
                MatchCollection m = numberExpression.Matches(str);

                // Six or more numbers give the normal (first three) and the position (next three).
                // Three to five numbers give only the position. Any extra numbers are ignored.
                if (m.Count >= 6)
                {
                    Coord3D   normal   = new Coord3D(double.Parse(m[0].Value), double.Parse(m[1].Value), double.Parse(m[2].Value));
                    Coord3D   position = new Coord3D(double.Parse(m[3].Value), double.Parse(m[4].Value), double.Parse(m[5].Value));
                    
                    // Example: a normal of (0, 0, 12) becomes (0, 0, 1) before rotation.
                    normal    = xform.RotatePoint(normal / 12.0);
                    points[index] = new Point3D(new NormalPoint3D(normal, position));
                }
                else if (m.Count >= 3)
                {
                    Coord3D   position = new Coord3D( double.Parse(m[0].Value), double.Parse(m[1].Value), double.Parse(m[2].Value));
                    
                    // Example: (12, 24, 0) becomes (1, 2, 0), then is rotated; translation is not
                    // added here.
                    position     = xform.RotatePoint(position / 12.0);
                    points[index] = new Point3D(position);
                }
	        }

        }
        catch (Exception e)
        {
            MessageBox.Show(string.Format("GetPolygon message:\n" + e.Message), "GetMenuIcons Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        return new Polygon3D(points);
    }

    /// <summary>
    /// Assumes reader is currently on the ID section of
    /// the icon.
    /// By the end reader will be positioned at the END
    /// token.
    /// </summary>
    /// <param name="inputStream">File to read icon data from</param>
    /// <returns>3D Icon constructed from file</returns>
    IObject3D GetIcon(StreamReader inputStream)
    {
        // Reads lines until one starts with END or the stream ends. Lines matching neither the
        // polygon nor the text prefix are skipped.
        ArrayList icon = new ArrayList();

        string str = "";

        try
        {
            do
            {
                str = inputStream.ReadLine();
    		    
                if ((str.StartsWith("P ")) || (str.StartsWith("p ")))
                {
                    Match match;
                    // Scanning starts at index 2, past the "P " prefix, so "P 4" gives a count of
                    // 4.
                    match            = numberExpression.Match(str, 2);
                    int numberOfPoints = int.Parse(match.Value);
                    icon.Add(GetPolygon(inputStream, numberOfPoints));
                }
                // extract 3D Text if desired
                else if ((str.StartsWith("T 3")) || (str.StartsWith("t 3")))
                {
                    // The text lies between the first '[' and the next ']'. "T 3 [OK]" splits to
                    // "T 3 ", "OK", "", so index 1 is "OK". A line with no '[' makes index 1 out
                    // of range, which ends this icon through the catch.
                    string[] text = str.Split(new char[2] {'[', ']'});
                    string textString = text[1];

                    // now get the placement matrix
                    MatchCollection m = numberExpression.Matches(inputStream.ReadLine());
                    // The next three lines must each hold exactly three numbers: position, U
                    // vector and normal. If one does not, the text is dropped and the remaining
                    // placement lines are read by the outer loop as ordinary lines.
                    if (m.Count == 3)
                    {
                        Coord3D position    = new Coord3D(double.Parse(m[0].Value), double.Parse(m[1].Value), double.Parse(m[2].Value));
                        m = numberExpression.Matches(inputStream.ReadLine());
                        if (m.Count == 3)
                        {
                            Coord3D UVector    = new Coord3D(double.Parse(m[0].Value), double.Parse(m[1].Value), double.Parse(m[2].Value));
                            m = numberExpression.Matches(inputStream.ReadLine());
                            if (m.Count == 3)
                            {
                                Coord3D nVector    = new Coord3D(double.Parse(m[0].Value), double.Parse(m[1].Value), double.Parse(m[2].Value));
                                //apply the transform rotation, translation comes from the menu origin (get requires 3D UV and normal vectors..)
                                Coord3D newPosition = xform.RotatePoint(position / 12.0);
                                // The U and normal vectors go through the same steps as the
                                // position: divide by 12.0, rotate.
                                Coord3D newUVector = xform.RotatePoint(UVector / 12.0);
                                Coord3D newNVector = xform.RotatePoint(nVector / 12.0);

                                TextBase textBase = new TextBase(newPosition, newUVector, newNVector);
                                TextConverter textConverter = new TextConverter(new ObratecFont(), textBase);
                                Object3D stlText = textConverter.ConvertText(textString);
                                // The text's polygons join the icon after any polygons read before
                                // it.
                                for (int i = 0; i < stlText.Count; i++)
                                {
                                    icon.Add(stlText[i]);
                                }
                            }
                        }
                    }
                }
            }
            while ((str != null) && !str.StartsWith("END"));
        }
        catch (Exception e)
        {
            MessageBox.Show(string.Format("GetIcon message:\n" + e.Message), "GetMenuIcons Exception", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        // ToArray with an element type throws InvalidCastException if any item is not an
        // IPolygon3D. That would escape, since this line is outside the try.
        return new Object3D(icon.ToArray(typeof(IPolygon3D)) as IPolygon3D[]);
    }

    /// <summary>
    /// Read the menu definition from file and fill the menu handling member variables.
    /// </summary>
    /// <param name="path">Path of the projected menu file to read</param>
    /// <returns>Icons read from the menu file</returns>
    Object3D[] GetMenuIcons(string path)
    {
        // Reads until a line starting with EOD or the end of the stream. Each ID line is followed
        // by that icon's data, up to its END line.
        ArrayList    iconList = new ArrayList(); 

        try
        {
            using (StreamReader inputStream = new StreamReader(path))
            {
                iconIDList.BeginUpdate();
                iconIDList.Items.Clear();

                string str = "";

                // Remove any header lines (part number, laser origin)
                // the file should be a collection of "icons" and the
                // icons are PCS files so they must being with <Header>
                // and end with <END>.
                //
                // We may also have a head and tail that mean nothing for this
                // application so they are removed for presentation purposes.
                do 
                {
                    str = inputStream.ReadLine();

                    // separate ID and PCS file for each icon
                    if (str.ToUpper().StartsWith("ID"))
                    {
                        // extract ID information now...
                        string[] IDString = str.Split(new char[2] {'[', ']'});
                        // "ID [Start]" gives "Start". The ID prefix is matched in any case.
                        string iconName   = IDString[1];

                        // add the id to the ideList order is important and
                        // corresponds to the position in the iconList I'll use
                        // this to retrieve proper icon...
                        ListViewItem iconItem = iconIDList.Items.Add(iconName);
                        iconItem.Tag = iconName;  // needs the human readable value not the icon name

                        IObject3D icon = GetIcon(inputStream);
                        // Every ID gets a list entry, but an icon is created only when it has at
                        // least one polygon.
                        if (icon.Count > 0 )
                        {
                            IPolygon3D[] polys = new IPolygon3D[icon.Count];
                            for( int i=0; i<icon.Count; i++)
                                polys[i] = icon[i];
                            iconList.Add(new Icon3D(iconName, polys));
                        }
                    }
                } 
                while ((str != null) && !str.StartsWith("EOD"));
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            // Any error ends reading without a message. The icons read so far are still returned
            // and the list is redrawn.
            iconIDList.EndUpdate();
        }

        // A missing or empty file yields an empty array, not null.
        return iconList.ToArray(typeof(Object3D)) as Object3D[];
    }
    #endregion

#region Event handling methods
    private void selectButton_Click(object sender, System.EventArgs e)
    {
        try
        {
            if (iconIDList.SelectedItems.Count > 0)
            {
                // get the ID from the tag field
                selection = iconIDList.SelectedItems[0].Tag as string;
                ClearAndClose(true);
            }
            else
            {
                MessageBox.Show("Please select an ID to return.");
            }
        }
        catch (Exception) {}
    }

    private void cancelButton_Click(object sender, System.EventArgs e)
    {
        ClearAndClose(false);
    }

    /// <summary>
    /// Double-clicking does the same as the Select button.
    /// </summary>
    private void iconIDList_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        try
        {
            if (iconIDList.SelectedItems.Count > 0)
            {
                // get the ID from the tag field
                selection = iconIDList.SelectedItems[0].Tag as string;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProjectedMenuForm));
            this.iconIDList = new System.Windows.Forms.ListView();
            this.selectionID = new System.Windows.Forms.ColumnHeader();
            this.selectButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.laserName = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // iconIDList
            // 
            this.iconIDList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.selectionID});
            this.iconIDList.FullRowSelect = true;
            this.iconIDList.HideSelection = false;
            this.iconIDList.Location = new System.Drawing.Point(12, 42);
            this.iconIDList.Name = "iconIDList";
            this.iconIDList.Size = new System.Drawing.Size(208, 170);
            this.iconIDList.TabIndex = 0;
            this.iconIDList.UseCompatibleStateImageBehavior = false;
            this.iconIDList.View = System.Windows.Forms.View.Details;
            this.iconIDList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.iconIDList_MouseDoubleClick);
            // 
            // selectionID
            // 
            this.selectionID.Text = "Selection ID";
            this.selectionID.Width = 200;
            // 
            // selectButton
            // 
            this.selectButton.Location = new System.Drawing.Point(12, 223);
            this.selectButton.Name = "selectButton";
            this.selectButton.Size = new System.Drawing.Size(118, 28);
            this.selectButton.TabIndex = 1;
            this.selectButton.Text = "Select And Close";
            this.selectButton.UseVisualStyleBackColor = true;
            this.selectButton.Click += new System.EventHandler(this.selectButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(145, 223);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 28);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // laserName
            // 
            this.laserName.AccessibleName = "";
            this.laserName.AutoSize = true;
            this.laserName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.laserName.Location = new System.Drawing.Point(12, 9);
            this.laserName.Name = "laserName";
            this.laserName.Size = new System.Drawing.Size(102, 16);
            this.laserName.TabIndex = 21;
            this.laserName.Text = "serial number";
            // 
            // ProjectedMenuForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(231, 266);
            this.Controls.Add(this.laserName);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.selectButton);
            this.Controls.Add(this.iconIDList);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ProjectedMenuForm";
            this.Text = "Projecting Menu";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
#endregion

	}
}
