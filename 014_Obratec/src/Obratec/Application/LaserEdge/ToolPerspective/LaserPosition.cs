using Obratec.Coordinates;
using Obratec.DataBinding;

namespace Obratec.Application.LaserEdge.ToolPerspective
{
    /// <summary>
    /// This holds the laser's position and orientation. Valid says whether the stored model can be
    /// used.
    /// </summary>
    public class LaserPosition: BindingSource
    {
        #region c'tor

        public LaserPosition()
        {
            
        }

        #endregion

        #region Data members

        Coord3D _position;
        Coord3D _orientation;
        bool _modelValid;

        #endregion

        #region Properties
        /// <summary>
        /// Origin and Orientation are exposed as ICoord3D, while the values are held as Coord3D
        /// fields.
        /// </summary>
        public virtual ICoord3D Origin
        {
            get
            {
                return null;
            }
            set
            {
                
            }
        }
        public virtual ICoord3D Orientation
        {
            get
            {
                return null;
            }
            set
            {
                
            }}

        public virtual bool Valid
        {
            get
            {
                return true;
            }
            set
            {
                
            }
        }
        #endregion

    }
}
