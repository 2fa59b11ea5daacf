/*
 * Represents a scaled frame transform that maps a point v to scale·(R·v + t), where R is a 3×3
 * matrix held by rows (px,py,pz), (qx,qy,qz), (nx,ny,nz) and t is (tx,ty,tz). The rotation is kept
 * twice, as angles rx, ry, rz and as the matrix. SetRotation builds the matrix from the angles,
 * and GetRotationAngles recovers the angles after the matrix is written directly, as in the axis
 * constructor and InvertTransform. TransformCoord3D applies the whole map, RotateCoord3D applies
 * only R, and TransformFrame composes two instances into a new one.
 */
using System;
using Ralronix.Common.Mathematics;

namespace Ralronix.Core.Math
{
    public class FrameTransformation : ICloneable
    {
        /// <summary>
        /// Euler angles in radians; they change only together with the matrix fields, through
        /// SetRotation or GetRotationAngles.
        /// </summary>
        private double rx;
        private double ry;
        private double rz;
        /// <summary>
        /// Rows of the matrix: the p row gives the output X, the q row the output Y and the n row
        /// the output Z in TransformCoord3D and RotateCoord3D.
        /// </summary>
        private double px;
        private double py;
        private double pz;
        private double qx;
        private double qy;
        private double qz;
        private double nx;
        private double ny;
        private double nz;
        /// <summary>
        /// Translation added after rotation and before scaling; its setters change nothing else.
        /// </summary>
        private double tx;
        private double ty;
        private double tz;
        /// <summary>
        /// Uniform factor applied to the rotated and translated point; at 1.0 the transform methods
        /// skip the multiplication.
        /// </summary>
        private double scale;

        /// <summary>
        /// Identity: with zero angles SetRotation produces the unit matrix.
        /// </summary>
        public FrameTransformation()
        {
            tx = ty = tz = 0.0;
            SetRotation(0.0, 0.0, 0.0);
            scale = 1.0;
        }

        public FrameTransformation(double tx, double ty, double tz, double rx, double ry, double rz, double scale)
        {
            this.tx = tx;
            this.ty = ty;
            this.tz = tz;
            SetRotation(rx, ry, rz);
            this.scale = scale;
        }

        /// <summary>
        /// Takes p, q and n as the matrix rows and d as the translation, then derives the angles
        /// from those rows.
        /// </summary>
        public FrameTransformation(Coordinate p, Coordinate q, Coordinate n, Coordinate d)
        {
            tx = d.X; ty = d.Y; tz = d.Z;
            px = p.X; py = p.Y; pz = p.Z;
            qx = q.X; qy = q.Y; qz = q.Z;
            nx = n.X; ny = n.Y; nz = n.Z;
            // GetRotationAngles reads only the p and q rows, so n does not affect the angles.
            GetRotationAngles(ref rx, ref ry, ref rz);
            scale = 1.0;
        }

        /// <summary>
        /// Replaces this transform with its inverse in place. For y = s(R·v + t) the inverse is v =
        /// (1/s)·Rᵀ·y − Rᵀ·t, so in this class's form R' = Rᵀ, s' = 1/s and t' = −s·Rᵀ·t, which the
        /// steps below build. Rᵀ is the inverse of R when R is a rotation.
        /// </summary>
        public void InvertTransform()
        {
            /* Transpose the rotation matrix */
            double temp = py;
            py = qx;
            qx = temp;
            temp = pz;
            pz = nx;
            nx = temp;
            temp = qz;
            qz = ny;
            ny = temp;

            // The matrix fields were swapped directly, so the angles must be recomputed to match
            // them.
            GetRotationAngles(ref rx, ref ry, ref rz);

            double origScale = scale;

            // A zero scale is left at zero instead of being divided.
            if (scale != 1.0 && scale != 0.0)
            {
                scale = 1.0 / scale;        /* invert the scale factor */
            }

            /* invert the translation vector and rotate to account for new
               angles */
            double ntx = -tx * origScale;
            double nty = -ty * origScale;
            double ntz = -tz * origScale;
            // Uses the already transposed rows, so this is Rᵀ·(−s·t). Example: identity R, t =
            // (1,2,3), s = 2 gives t' = (−2,−4,−6) and s' = 0.5; (0,0,0) maps forward to (2,4,6)
            // and back to 0.5·((2,4,6) + (−2,−4,−6)) = (0,0,0).
            tx = px * ntx + py * nty + pz * ntz;
            ty = qx * ntx + qy * nty + qz * ntz;
            tz = nx * ntx + ny * nty + nz * ntz;

        }

        /// <summary>
        /// The copy's matrix is regenerated by SetRotation from the stored angles rather than
        /// copied field by field.
        /// </summary>
        public object Clone()
        {
            return new FrameTransformation(tx, ty, tz, rx, ry, rz, scale);
        }

        /// <summary>
        /// Example: identity R, t = (1,0,0), scale 2 and input (1,2,3) give (4,4,6).
        /// </summary>
        public void TransformCoord3D(double x, double y, double z, out double ox, out double oy, out double oz)
        {
	        ox = px * x + py * y + pz * z + tx;
	        oy = qx * x + qy * y + qz * z + ty;
	        oz = nx * x + ny * y + nz * z + tz;
	        if (scale != 1.0)
	        {
		        ox = ox * scale;
		        oy = oy * scale;
		        oz = oz * scale;
	        }
        }

        public void TransformCoord3D(double x, double y, double z, Coordinate out_pt)
        {
	        out_pt.X = px * x + py * y + pz * z + tx;
	        out_pt.Y = qx * x + qy * y + qz * z + ty;
	        out_pt.Z = nx * x + ny * y + nz * z + tz;
            if (scale != 1.0)
            {
                out_pt.X *= scale;
                out_pt.Y *= scale;
                out_pt.Z *= scale;
            }
        }

        /// <summary>
        /// in_pt and out_pt may be the same Coordinate, because its components are read as values
        /// before any is written.
        /// </summary>
        public void TransformCoord3D(Coordinate in_pt, Coordinate out_pt)
        {
	        TransformCoord3D(in_pt.X, in_pt.Y, in_pt.Z, out_pt);
        }

        /**
         * <summary>TransformFrame: apply a FrameTransformation trans to the current FrameTransformation</summary>
         * <param name="trans">FrameTransformation to apply to the current FrameTransformation</param>
         * <returns>the resulting FrameTransformation</returns>
         */
        public FrameTransformation TransformFrame(FrameTransformation trans)
        {
            // _p, _q and _n are the columns of trans's matrix; rotating each by this gives the
            // columns of R·Rtrans, so the result maps a point through trans first and then through
            // this.
            Coordinate _p = new Coordinate(trans.px, trans.qx, trans.nx);
            Coordinate _q = new Coordinate(trans.py, trans.qy, trans.ny);
            Coordinate _n = new Coordinate(trans.pz, trans.qz, trans.nz);
            Coordinate _d = new Coordinate(trans.tx, trans.ty, trans.tz);

            this.RotateCoord3D(_p, _p);
            this.RotateCoord3D(_q, _q);
            this.RotateCoord3D(_n, _n);
            // The translation is rotated and offset by this translation divided by trans's scale,
            // because trans's scale is applied after it; the two scales multiply into the new
            // frame's scale.
            this.RotateCoord3D(_d, _d);
            _d = new Coordinate(_d.X + tx / trans.scale, _d.Y + ty / trans.scale, _d.Z + tz / trans.scale);

            // Turns the rotated columns back into rows, the layout the axis constructor expects.
            Coordinate p = new Coordinate(_p.X, _q.X, _n.X);
            Coordinate q = new Coordinate(_p.Y, _q.Y, _n.Y);
            Coordinate n = new Coordinate(_p.Z, _q.Z, _n.Z);

            // The constructor sets scale to 1 and recovers angles from the product matrix, so the
            // combined scale must be set afterwards.
            FrameTransformation resultant = new FrameTransformation(p, q, n, _d);
            resultant.scale = scale * trans.scale;
            return resultant;
        }


        /// <summary>
        /// Applies only R, with no translation or scale, as TransformFrame needs for matrix columns
        /// and translations.
        /// </summary>
        public void RotateCoord3D(double x, double y, double z, out double ox, out double oy, out double oz)
        {
	        ox = px * x + py * y + pz * z;
	        oy = qx * x + qy * y + qz * z;
	        oz = nx * x + ny * y + nz * z;
        }

        public void RotateCoord3D(double x, double y, double z, Coordinate out_pt)
        {
	        out_pt.X = px * x + py * y + pz * z;
	        out_pt.Y = qx * x + qy * y + qz * z;
            out_pt.Z = nx * x + ny * y + nz * z;
        }

        public void RotateCoord3D(Coordinate in_pt, Coordinate out_pt)
        {
	        this.RotateCoord3D(in_pt.X, in_pt.Y, in_pt.Z, out_pt);
        }

        /// <summary>
        /// Reverses SetRotation from the p and q rows; both calls pass the fields by ref. rz =
        /// −atan2(py, px) lies in (−π, π]; the second atan2 argument reduces to sqrt(px² + py²),
        /// never negative, so ry lies in [−π/2, π/2]. Example: SetRotation(0, 0, π/2) gives px = 0,
        /// py = −1, pz = 0, so rz = −atan2(−1, 0) = π/2 and ry = 0.
        /// </summary>
        private void GetRotationAngles(ref double rx, ref double ry, ref double rz)
        {
	        double cosRx;
	        double cosRy;
	        double cosRz;
            double sinRx;
            double sinRy;
            double sinRz;

	        rz = -System.Math.Atan2(py, px);
            cosRz = System.Math.Cos(rz);
            sinRz = System.Math.Sin(rz);
	        ry = -System.Math.Atan2(pz, cosRz * px - sinRz * py);
            cosRy = System.Math.Cos(ry);
            sinRy = System.Math.Sin(ry);
            rx = -System.Math.Atan2((sinRy * cosRz * qx - sinRy * sinRz * qy + cosRy * qz), (sinRz * qx + cosRz * qy));

        }

        /// <summary>
        /// Each angle setter rebuilds the whole matrix through SetRotation with the other two
        /// stored angles; translation and scale stay as they are.
        /// </summary>
        public double Rx
        {
            set
            {
                SetRotation(value, ry, rz);
            }

            get
            {
                return rx;
            }
        }

        public double Ry
        {
            get
            {
                return ry;
            }
            set
            {
                SetRotation(rx, value, rz);
            }
        }

        public double Rz
        {
            set
            {
                SetRotation(rx, ry, value);
            }
            get
            {
                return rz;
            }
        }

        public double Tx
        {
            get
            {
                return tx;
            }
            set
            {
                tx = value;
            }
        }

        public double Ty
        {
            get
            {
                return ty;
            }
            set
            {
                ty = value;
            }
        }

        public double Tz
        {
            get
            {
                return tz;
            }
            set
            {
                tz = value;
            }
        }

        public double Scale
        {
            get
            {
                return scale;
            }
            set
            {
                scale = value;
            }
        }

        /// <summary>
        /// Stores the angles and fills all nine matrix fields from their sines and cosines.
        /// Example: rx = ry = 0, rz = π/2 gives rows (0,−1,0), (1,0,0), (0,0,1), so (1,0,0) maps to
        /// (0,1,0).
        /// </summary>
        private void SetRotation(double rx, double ry, double rz)
        {
            this.rx = rx;
            this.ry = ry;
            this.rz = rz;

            double cosRX = System.Math.Cos(rx);
            double sinRX = System.Math.Sin(rx);
            double cosRY = System.Math.Cos(ry);
            double sinRY = System.Math.Sin(ry);
            double cosRZ = System.Math.Cos(rz);
            double sinRZ = System.Math.Sin(rz);


            px = cosRY * cosRZ;
            py = -cosRY * sinRZ;
            pz = -sinRY;
            qx = -sinRX * sinRY * cosRZ + cosRX * sinRZ;
            qy = sinRX * sinRY * sinRZ + cosRX * cosRZ;
            qz = -sinRX * cosRY;
            nx = cosRX * sinRY * cosRZ + sinRX * sinRZ;
            ny = -cosRX * sinRY * sinRZ + sinRX * cosRZ;
            nz = cosRX * cosRY;
        }
    }
}
