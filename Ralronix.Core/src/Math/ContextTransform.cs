/*
 * Represents a rigid 3D transform as a translation plus three rotation rows P, Q and N, applied as
 * point' = R·point + translation. It can be built from three angles or from explicit rows,
 * inverted, composed, turned back into angles, and written to or read from bytes. InvertTransform
 * uses the transpose, so its result is exact only while the rows stay orthonormal.
 */
using System;
using System.Collections.Generic;
using Ralronix.Common.Mathematics;
using Ralronix.Core.Communication;

namespace Ralronix.Core.Math
{
    [Serializable]
    public class ContextTransform
    {
        Coordinate _translation;
        Coordinate _pRow;
        Coordinate _qRow;
        Coordinate _nRow;
        double _fittingRMSError;

        /// <summary>
        /// The angles are a = rotation.X, b = rotation.Y and r = rotation.Z; zero angles give the
        /// identity rows (1,0,0), (0,1,0), (0,0,1).
        /// </summary>
        public ContextTransform(Coordinate translation, Coordinate rotation)
        {
            this._translation = translation;

            double cosa = System.Math.Cos(rotation.X);
            double sina = System.Math.Sin(rotation.X);

            double cosb = System.Math.Cos(rotation.Y);
            double sinb = System.Math.Sin(rotation.Y);

            double cosr = System.Math.Cos(rotation.Z);
            double sinr = System.Math.Sin(rotation.Z);

            this._pRow = new Coordinate(cosb * cosr, -cosb * sinr, -sinb);
            this._qRow = new Coordinate(-sina * sinb * cosr + cosa * sinr, sina * sinb * sinr + cosa * cosr, -sina * cosb);
            this._nRow = new Coordinate(cosa * sinb * cosr + sina * sinr, -cosa * sinb * sinr + sina * cosr, cosa * cosb);
        }

        /// <summary>
        /// Rows are taken in the order P, Q, N; any array length other than three throws
        /// ArgumentException.
        /// </summary>
        public ContextTransform(Coordinate translation, Coordinate[] rows)
        {
            if (rows.Length == 3)
            {
                this._translation = translation;
                this._pRow = rows[0];
                this._qRow = rows[1];
                this._nRow = rows[2];
            }
            else
                throw new ArgumentException("Number of rows must be 3");
        }

        /// <summary>
        /// Returns the rows Rᵀ and the translation −(Rᵀ·t), so its Transform3D undoes this one's;
        /// for example, identity rows with translation (1,2,3) give translation (−1,−2,−3).
        /// </summary>
        public ContextTransform InvertTransform()
        {
            Coordinate pRow = new Coordinate(this._pRow.X, this._qRow.X, this._nRow.X);
            Coordinate qRow = new Coordinate(this._pRow.Y, this._qRow.Y, this._nRow.Y);
            Coordinate nRow = new Coordinate(this._pRow.Z, this._qRow.Z, this._nRow.Z);
            Coordinate translation = new Coordinate(pRow * this._translation, qRow * this._translation, nRow * this._translation) * -1;
            return new ContextTransform(translation, new Coordinate[3] { pRow, qRow, nRow });
        }

        /// <summary>
        /// The result applies tran2 first and then tran1: rotation R1·R2 and translation R1·t2 +
        /// t1. The zero-angle constructor supplies identity rows, which are then overwritten one
        /// element at a time through the property getters.
        /// </summary>
        public static ContextTransform Multply(ContextTransform tran1, ContextTransform tran2)
        {
            ContextTransform mul = new ContextTransform(new Coordinate(), new Coordinate());

            mul.PRow.X = tran1.PRow.X * tran2.PRow.X + tran1.PRow.Y * tran2.QRow.X + tran1.PRow.Z * tran2.NRow.X;
            mul.PRow.Y = tran1.PRow.X * tran2.PRow.Y + tran1.PRow.Y * tran2.QRow.Y + tran1.PRow.Z * tran2.NRow.Y;
            mul.PRow.Z = tran1.PRow.X * tran2.PRow.Z + tran1.PRow.Y * tran2.QRow.Z + tran1.PRow.Z * tran2.NRow.Z;
            mul.Translation.X = (tran1.PRow * tran2.Translation) + tran1.Translation.X;

            mul.QRow.X = tran1.QRow.X * tran2.PRow.X + tran1.QRow.Y * tran2.QRow.X + tran1.QRow.Z * tran2.NRow.X;
            mul.QRow.Y = tran1.QRow.X * tran2.PRow.Y + tran1.QRow.Y * tran2.QRow.Y + tran1.QRow.Z * tran2.NRow.Y;
            mul.QRow.Z = tran1.QRow.X * tran2.PRow.Z + tran1.QRow.Y * tran2.QRow.Z + tran1.QRow.Z * tran2.NRow.Z;
            mul.Translation.Y = (tran1.QRow * tran2.Translation) + tran1.Translation.Y;

            mul.NRow.X = tran1.NRow.X * tran2.PRow.X + tran1.NRow.Y * tran2.QRow.X + tran1.NRow.Z * tran2.NRow.X;
            mul.NRow.Y = tran1.NRow.X * tran2.PRow.Y + tran1.NRow.Y * tran2.QRow.Y + tran1.NRow.Z * tran2.NRow.Y;
            mul.NRow.Z = tran1.NRow.X * tran2.PRow.Z + tran1.NRow.Y * tran2.QRow.Z + tran1.NRow.Z * tran2.NRow.Z;
            mul.Translation.Z = (tran1.NRow * tran2.Translation) + tran1.Translation.Z;

            return mul;
        }

        public Coordinate Translation { get { return this._translation; } }

        /// <summary>
        /// Inverts the angle constructor. Tracing its rows gives fRY = r, fRX = b and fRZ = a,
        /// hence the return order (a, b, r). This holds while b lies strictly between −π/2 and π/2;
        /// outside that range other angles come back.
        /// </summary>
        public Coordinate Rotation { get 
        {
            double fRX, fRY = -System.Math.Atan2(this._pRow.Y, this._pRow.X);
            double fCB = System.Math.Cos(fRY);
            double fSB = System.Math.Sin(fRY);
            fRX = -System.Math.Atan2(this._pRow.Z, fCB * this._pRow.X - fSB * this._pRow.Y);
            double fCA = System.Math.Cos(fRX);
            double fSA = System.Math.Sin(fRX);
            double fRZ = -System.Math.Atan2(fSA * fCB * this._qRow.X - fSA * fSB * this._qRow.Y + fCA * this._qRow.Z, 
                    fSB * this._qRow.X + fCB * this._qRow.Y);

            return new Coordinate(fRZ, fRX, fRY);
        }}

        /// <summary>
        /// Set by the caller after a fit; MapPointSet stores the square root of its weighted error
        /// here. InvertTransform, Multply and Serialize do not carry it over.
        /// </summary>
        public double FittingRMSError { get { return this._fittingRMSError; } set { this._fittingRMSError = value; } }

        public Coordinate PRow { get { return this._pRow; } }
        public Coordinate QRow { get { return this._qRow; } }
        public Coordinate NRow { get { return this._nRow; } }

        public Coordinate RotateCoord3D(Coordinate point)
        {
            Coordinate retVal = new Coordinate();

            retVal.X = this.PRow * point;
            retVal.Y = this.QRow * point;
            retVal.Z = this.NRow * point;

            return retVal;
        }

        /// <summary>
        /// Rotation is applied before translation, the same order that InvertTransform and Multply
        /// assume.
        /// </summary>
        public Coordinate Transform3D(Coordinate point)
        {
            Coordinate retVal = this.RotateCoord3D(point) + this.Translation;

            return retVal;
        }

        /// <summary>
        /// The byte order is translation, then P, Q, N; Deserialize must read in exactly this
        /// order.
        /// </summary>
        public byte[] Serialize()
        {
            List<byte> b = new List<byte>();
            b.AddRange(ObjectSerializer.Serialize(this._translation));
            b.AddRange(ObjectSerializer.Serialize(this._pRow));
            b.AddRange(ObjectSerializer.Serialize(this._qRow));
            b.AddRange(ObjectSerializer.Serialize(this._nRow));

            return b.ToArray();
        }

        /// <summary>
        /// Leaves index just past the four coordinates, so the caller can go on reading further
        /// objects from the same buffer.
        /// </summary>
        public void Deserialize(byte[] data, ref int index)
        {
            this._translation = ObjectSerializer.DeserializeCoord3D(data, ref index);
            this._pRow = ObjectSerializer.DeserializeCoord3D(data, ref index);
            this._qRow = ObjectSerializer.DeserializeCoord3D(data, ref index);
            this._nRow = ObjectSerializer.DeserializeCoord3D(data, ref index);
        }
    }
}
