using System;
using Obratec.Coordinates;
using Obratec.CoreLaser.Calibration;
using System.ComponentModel;

namespace MiraTro
{
    /// <summary>
    /// This class defines a means for transforming a tool to global coordinate system.
    /// 
    /// It has a GPS and tool rotation and translation vectors (x, y, z).  These are get/set with degree
    /// value and not raddian for all outward classes,  but all calculations are in raddian.
    /// 
    /// X is along wire
    /// Y is angle off by wire
    /// Z is vertical off by wire
    /// 
    /// </summary>
    public class GPSTransform
    {
        Coord3D lastSetRotation;
        Coord3D[] curRotation = { new Coord3D(), new Coord3D() };
 
        Transform transform;
        public GPSTransform() 
        {
            transform = new Transform(new Coord3D(1, 0, 0),
                new Coord3D(0, 1, 0),
                new Coord3D(0, 0, 1),
                new Coord3D(0, 0, 0));
            lastSetRotation = new Coord3D();
        }
        public GPSTransform(Transform trans, ICoord3D lastRot)
        {
            // The translation and rotation are passed to a new Transform so this instance does not
            // share the caller's transform object.
            transform = new Transform(trans.Translation, trans.Rotation);
            lastSetRotation = new Coord3D(lastRot);
        }

        static public GPSTransform Multiply(GPSTransform tran1, GPSTransform tran2) 
        {
            // Only the product transform is carried over; lastSetRotation starts at zero, so the
            // rotation choice in ConsistentRotation is not inherited from either operand.
            GPSTransform ans = new GPSTransform();
            ans.transform = Transform.Multply(tran1.transform, tran2.transform);
            return ans;

        }

        public GPSTransform Invert()
        {
            GPSTransform ans = new GPSTransform();
            ans.transform = ~transform;
            return ans;
        }

        [Browsable(false)]
        public Transform MainTransform
        {
            get { return transform; }
        }

        [Category("Frame Location")]
        [TypeConverter(typeof(Coord3DTypeConverter))]
        public ICoord3D FramePosition
        {
            get
            {
                return (~transform).Translation;
            }
            set
            {
                // The stored translation is in the rotated frame, so the global position is
                // negated and rotated before storing; the getter undoes this through the inverse
                // transform.
                transform.Translation = transform.RotatePoint(new Coord3D() - value);
            }
        }
        /// <summary>
        /// This frame rotation is around the Z axis.
        /// In degree that ranges from 0 - 360
        /// </summary>
        [Category("Frame Location")]
        [TypeConverter(typeof(Coord3DTypeConverter))]
        public ICoord3D FrameRotation
        {
            get {
                return GetInDegrees(transform.Rotation);
            }
            set 
            { 
                transform.Rotation = SetInRadian(value);
            }
        }
        /// <summary>
        /// In raddian
        /// </summary>
        public ICoord3D FrameRadianRotation
        {
            get { return transform.Rotation;}
            set {
                // Radian values skip SetInRadian, so they are not normalized and do not update
                // lastSetRotation.
                transform.Rotation = new Coord3D(value); 
            }
        }
        [Category("Transform Matrix")]
        [TypeConverter(typeof(Coord3DTypeConverter))]
        public ICoord3D FrameTranslation
        {
            get { return transform.Translation; }
            set { transform.Translation = new Coord3D(value); }
        }
        [Category("Transform Matrix")]
        [TypeConverter(typeof(Coord3DTypeConverter))]
        public ICoord3D FrameXDirection
        {
            get { return FrameOrientation[0]; }
            set { SetAxisOrientation(value, 0); }
        }
        [Category("Transform Matrix")]
        [TypeConverter(typeof(Coord3DTypeConverter))]
        public ICoord3D FrameYDirection
        {
            get { return FrameOrientation[1]; }
            set { SetAxisOrientation(value, 1); }
        }
        [Category("Transform Matrix")]
        [TypeConverter(typeof(Coord3DTypeConverter))]
        public ICoord3D FrameZDirection
        {
            get { return FrameOrientation[2]; }
            set { SetAxisOrientation(value, 2); }
        }
        [Browsable(false)]
        public ICoord3D[] FrameOrientation
        {
            get { return transform.Direction; }
            set { transform.Direction = value; }
        }
        private void SetAxisOrientation(ICoord3D v, int axis)
        {
            ICoord3D[] vecs = FrameOrientation;
            // An axis outside 0 to 2 leaves the orientation unchanged.
            if (axis >= 0 && axis <= 2)
            {
                vecs[axis] = v;
                // Assigned back through the setter so the transform receives the whole direction
                // set, not just one element changed in place.
                FrameOrientation = vecs;
            }
        }

        /// <summary>
        /// Provides tool position along wire, off wire, and off vertical (wire)
        /// </summary>
        [Category("Tool Location")]
        [TypeConverter(typeof(Coord3DTypeConverter))]
        public ICoord3D ToolPosition
        {
            get
            {
                return transform.Translation;
            }
            set { 
                transform.Translation = new Coord3D(value); 
            }
        }  
        /// <summary>
        /// Provides tool rotation in XYZ (or YXZ) euler angle set.
        ///  Rotation is in degrees.
        /// </summary>
        [Category("Tool Location")]
        [TypeConverter(typeof(Coord3DTypeConverter))]
        public ICoord3D ToolRotation
        {
            // Negated the same way as the setter, so reading back a value just set returns it
            // normalized into 0 to 360.
            get { return GetInDegrees(new Coord3D() - transform.Rotation); }
            set
            {
                // Tool rotation is the negation of the frame rotation, so it is negated before
                // storing; e.g. a tool rotation of 30 degrees is stored as 330 degrees, then
                // converted to radians.
                transform.Rotation = SetInRadian(new Coord3D() - value); 
            }
        }

        [Category("UI Watch Rotation")]
        [TypeConverter(typeof(Coord3DTypeConverter))]
        public ICoord3D ConsistentRotation  // Z Frame rotation
        {
            get
            {
                Coord3D[] rot = transform.GetRotation2();
                rot[0] = GetInDegrees(rot[0]);       // This and the other version has the same value.
                rot[1] = GetInDegrees(rot[1]);       // just one around Z axis and other around X axis with 180 off.
                

                // A fresh array is built on every read, so OtherRotation only reflects the pair
                // computed by the most recent ConsistentRotation get, not the current transform.
                curRotation = new Coord3D[2];
                // Both solutions describe the same orientation, so the one nearer the last value
                // the user set is shown first; this keeps the property grid from jumping between
                // equivalent angle sets.
                if ((rot[0]-lastSetRotation).Magnitude < (rot[1]-lastSetRotation).Magnitude )
                {
                    curRotation[0] = rot[0];
                    curRotation[1] = rot[1];
                }
                else
                {
                    curRotation[0] = rot[1];
                    curRotation[1] = rot[0];
                }

                return curRotation[0];
            }
            set
            {
                FrameRotation = value;
            }
        }
        [Category("UI Watch Rotation")]
        [TypeConverter(typeof(Coord3DTypeConverter))]
        public ICoord3D OtherRotation  // X Frame Rotation
        {
            get
            {
                // Before ConsistentRotation has ever been read, this returns the default Coord3D
                // placed in the field initializer.
                return curRotation[1];
            }
            
        }

        private Coord3D GetInDegrees(ICoord3D rot)
        {
            Coord3D ans = new Coord3D(rot) * 180 / Math.PI;
            return this.MakeDegree360(ans);
        }

        private Coord3D SetInRadian(ICoord3D rot)
        {
            Coord3D temp = MakeDegree360(rot);
            // Remembering the normalized degrees here is what lets ConsistentRotation pick the
            // matching solution later; every degree setter passes through this method.
            lastSetRotation = temp;
            return temp * Math.PI / 180.0;
        }

        /// <summary>
        /// Each component is wrapped into [0, 360); e.g. -90 becomes 270 and 725 becomes 5. The
        /// loops step 360 at a time, so very large magnitudes take many passes.
        /// </summary>
        private Coord3D MakeDegree360(ICoord3D rot)
        {
            Coord3D temp = new Coord3D(rot);
            while (temp.X < 0) temp.X += 360;
            while (temp.X >= 360) temp.X -= 360;
            while (temp.Y < 0) temp.Y += 360;
            while (temp.Y >= 360) temp.Y -= 360;
            while (temp.Z < 0) temp.Z += 360;
            while (temp.Z >= 360) temp.Z -= 360;
            return temp;
            
        }
    }
}
