/*
 * Holds a laser's position and orientation as 3D coordinates, plus a validity flag. Each of the
 * three raises a property change notification when it is set. Both coordinates start as default
 * Coord3D values and Valid starts false.
 */
using Obratec.Coordinates;
using Obratec.DataBinding;

namespace Obratec.Application.LaserEdge.ToolPerspective
{
    public class LaserPosition: BindingSource
    {
        #region c'tor

        public LaserPosition()
        {
            _position = new Coord3D();
            _orientation = new Coord3D();
        }

        #endregion

        #region Data members

        Coord3D _position;
        Coord3D _orientation;
        bool _modelValid;

        #endregion

        #region Properties
        public virtual ICoord3D Origin
        {
            get
            {
                return _position;
            }
            set
            {
                // A copy is stored, so the caller's coordinate can change afterwards without
                // moving the laser; the getter hands out the stored instance.
                _position = new Coord3D(value);
                NotifyPropertyChanged("Origin");
            }
        }
        public virtual ICoord3D Orientation
        {
            get
            {
                return _orientation;
            }
            set
            {
                _orientation = new Coord3D(value);
                NotifyPropertyChanged("Orientation");
            }}

        public virtual bool Valid
        {
            get
            {
                return _modelValid;
            }
            set
            {
                // The flag is stored as given; nothing in this class ties it to the coordinates.
                _modelValid = value;
                NotifyPropertyChanged("Valid");
            }
        }
        #endregion

    }
}
