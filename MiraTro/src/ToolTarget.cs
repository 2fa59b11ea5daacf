/*
 * Holds a named tool head position for data binding. The constructor and the Location setter store
 * a copy of the given coordinate. A change raises a "Location" notification.
 */
using Obratec.CoreLaser.Targets;
using Obratec.Coordinates;
using Obratec.DataBinding;

namespace MiraTro
{
    /// <summary>
    /// Represents the current tool head being used. The info is the configured location of the actual
    /// laser/projecting mechanism
    /// </summary>
    /// 
    public class ToolTarget : BindingSource, IToolTarget
    {

        public ToolTarget(string name, ICoord3D location)
        {
            this.name = name;
            this.location = new Coord3D(location);
        }

        public string Name
        {
            get { return name; }
        }

        public ICoord3D Location
        {
            get
            {
                return location;
            }

            set
            {
                if (location != value)
                {
                    // Keep the old instance, because the setter replaces it with a fresh copy
                    // instead of changing it.
                    Coord3D oldOffset = location;
                    location = new Coord3D(value);
                   // The argument holds the new location minus the old one, so listeners receive
                   // the shift.
                   this.RaiseChangedEvent("Location", new Coord3DChangeEventArgs(location - oldOffset));
                }
            }
        }

        private string name;
        private Coord3D location;
    }
  }
