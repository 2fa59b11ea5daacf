// Quaternion.cs
using System;

namespace Ralronix.Core.Math
{

    /// <summary>
    /// Holds a rotation as a scalar part S and a vector part V. The constructors, operators,
    /// property setters and multiply methods normalize the result. The default constructor, Copy,
    /// Scale and the copy constructor do not.
    /// </summary>
    public class Quaternion : ICloneable
    {
        private double m_S;
        private Vector3D m_V;

        /// <summary>
        /// Default constructor that makes a zero quaternion
        /// </summary>
        public Quaternion()
        {
            // A zero quaternion is not a rotation. Normalizing it divides 0 by 0, so every part
            // becomes NaN.
            m_S = 0.0;
            m_V = new Vector3D();
        }

        /// <summary>
        /// Constructs a normalized quaternion from a scalar and a vector
        /// </summary>
        /// <param name="S">Scalar</param>
        /// <param name="V">Vector</param>
        public Quaternion(double S, Vector3D V)
        {
            m_S = S;
            m_V = new Vector3D(V);
            // The stored value is rescaled to length 1. For example, (2, (0,0,0)) is stored as (1,
            // (0,0,0)).
            Normalize();
        }

        /// <summary>
        /// Constructs a <see cref="Quaternion"/> with an other <see cref="Quaternion"/>
        /// </summary>
        /// <param name="inQuat">Other quaternion</param>
        public Quaternion(Quaternion inQuat)
        {
            m_S = inQuat.m_S;
            m_V = new Vector3D(inQuat.m_V);
        }

        /// <summary>
        /// Copies  <paramref name="inQuat"/> into this quaternion
        /// </summary>
        /// <param name="inQuat">Quaternion to copy</param>
        public void Copy(Quaternion inQuat)
        {
            m_S = inQuat.m_S;
            m_V = new Vector3D(inQuat.m_V);
        }

        /// <summary>
        /// Clones this quaternion and returns the clone
        /// </summary>
        /// <returns>Clone of this quaternion</returns>
		public object Clone()
        {
            return new Quaternion(this);
        }

        /// <summary>
        /// Normalizes this quaternion
        /// </summary>
        public void Normalize()
        {
            // If all four parts are zero, mod is 0 and the division below turns every part into
            // NaN.
            double mod = System.Math.Sqrt(m_S * m_S + m_V.I * m_V.I + m_V.J * m_V.J + m_V.K * m_V.K);
            m_S /= mod;
            m_V.Scale(1.0 / mod);
        }

        /// <summary>
        /// Inverses this quaternion
        /// </summary>
        public void Inverse()
        {
            // Negating the vector gives the conjugate. This matches the true inverse only while
            // the quaternion has unit length.
            m_V.Scale(-1.0);
        }

        /// <summary>
        /// Scales this quaternion by using a <paramref name="scale"/>
        /// </summary>
        /// <param name="scale">Scale</param>
        public void Scale(double scale)
        {
            // The result is not normalized afterwards, so a unit quaternion stops being one unless
            // scale is 1 or -1.
            m_S *= scale;
            m_V.Scale(scale);
        }

        /// <summary>
        /// Extracts or sets vector vector of this quaternion
        /// </summary>
        /// 
        public Vector3D V
        {
            get { return m_V; }
            // Setting V rescales S as well, so after the assignment S generally differs from the
            // value it had before.
            set { m_V = new Vector3D(value); Normalize(); }
        }

        /// <summary>
        /// Extracts or sets scalar of this quaternion
        /// </summary>
        public double S
        {
            get { return m_S; }
            // Setting S rescales V as well. Reading S back after the set can return a different
            // number than was assigned.
            set { m_S = value; Normalize(); }
        }

        /// <summary>
        /// The product is normalized, so any positive scale returns the same unit quaternion. A
        /// negative scale flips every sign, which still gives the same rotation.
        /// </summary>
        public static Quaternion operator *(Quaternion inQuat, double scale)
        {
            return new Quaternion(inQuat.m_S * scale, inQuat.m_V * scale);
        }


        /// <summary>
        /// The sum is normalized, so this is not plain component addition. (1,(0,0,0)) +
        /// (1,(0,0,0)) gives (1,(0,0,0)).
        /// </summary>
        public static Quaternion operator +(Quaternion quat1, Quaternion quat2)
        {
            return new Quaternion(quat1.m_S + quat2.m_S, quat1.m_V + quat2.m_V);
        }

        public static Quaternion operator -(Quaternion quat1, Quaternion quat2)
        {
            return new Quaternion(quat1.m_S - quat2.m_S, quat1.m_V - quat2.m_V);
        }

        /// <summary>
        /// Hamilton product q1*q2, normalized. Applying the result to a point rotates by q2 first
        /// and then by q1.
        /// </summary>
        public static Quaternion operator *(Quaternion q1, Quaternion q2)
        {
            double[] tempVec = new double[3];
            Quaternion outQuat = new Quaternion();

            double scalar = q1.m_S * q2.m_S - (q2.m_V.I * q1.m_V.I + q2.m_V.J * q1.m_V.J + q2.m_V.K * q1.m_V.K);

            // The last two terms of each component form the cross product q1.V x q2.V.
            tempVec[0] = q2.m_S * q1.m_V.I + q1.m_S * q2.m_V.I + q2.m_V.K * q1.m_V.J - q2.m_V.J * q1.m_V.K;
            tempVec[1] = q2.m_S * q1.m_V.J + q1.m_S * q2.m_V.J + q2.m_V.I * q1.m_V.K - q2.m_V.K * q1.m_V.I;
            tempVec[2] = q2.m_S * q1.m_V.K + q1.m_S * q2.m_V.K + q2.m_V.J * q1.m_V.I - q2.m_V.I * q1.m_V.J;
            outQuat.m_V.I = tempVec[0];
            outQuat.m_V.J = tempVec[1];
            outQuat.m_V.K = tempVec[2];
            outQuat.m_S = scalar;
            outQuat.Normalize();
            return outQuat;
        }

        /// <summary>
        /// Multiplies this quaternion and an other quaternion
        /// </summary>
        /// <param name="q">Other quaternion</param>
        public void PreMultiply(Quaternion q)
        {
            double[] tempVec = new double[3];

            // Computes this = q * this, so q is applied after the rotation this quaternion already
            // holds.
            double scalar = q.m_S * m_S - (m_V.I * q.m_V.I + m_V.J * q.m_V.J + m_V.K * q.m_V.K);
            tempVec[0] = m_S * q.m_V.I + q.m_S * m_V.I + m_V.K * q.m_V.J - m_V.J * q.m_V.K;
            tempVec[1] = m_S * q.m_V.J + q.m_S * m_V.J + m_V.I * q.m_V.K - m_V.K * q.m_V.I;
            tempVec[2] = m_S * q.m_V.K + q.m_S * m_V.K + m_V.J * q.m_V.I - m_V.I * q.m_V.J;
            m_V.I = tempVec[0];
            m_V.J = tempVec[1];
            m_V.K = tempVec[2];
            m_S = scalar;
            Normalize();
        }

        /// <summary>
        /// Multiplies this quaternion and an other quaternion
        /// </summary>
        /// <param name="q">Other quaternion</param>
        public void PostMultiply(Quaternion q)
        {
            double[] tempVec = new double[3];

            // Computes this = this * q, so q is applied before the rotation this quaternion
            // already holds.
            double scalar = this.m_S * q.m_S - (q.m_V.I * this.m_V.I + q.m_V.J * this.m_V.J + q.m_V.K * this.m_V.K);
            tempVec[0] = q.m_S * this.m_V.I + this.m_S * q.m_V.I + q.m_V.K * this.m_V.J - q.m_V.J * this.m_V.K;
            tempVec[1] = q.m_S * this.m_V.J + this.m_S * q.m_V.J + q.m_V.I * this.m_V.K - q.m_V.K * this.m_V.I;
            tempVec[2] = q.m_S * this.m_V.K + this.m_S * q.m_V.K + q.m_V.J * this.m_V.I - q.m_V.I * this.m_V.J;
            this.m_V.I = tempVec[0];
            this.m_V.J = tempVec[1];
            this.m_V.K = tempVec[2];
            this.m_S = scalar;
            Normalize();
        }

        /// <summary>
        /// Transforms <paramref name="inPt"/> by using this quaternion
        /// </summary>
        /// <param name="inPt">Point</param>
        /// <returns></returns>
        public Ralronix.Common.Mathematics.Coordinate Transform(Ralronix.Common.Mathematics.Coordinate inPt)
        {
            double x, y, z, term4;
            double[] inVec3 = new double[3];

            x = inPt.X; y = inPt.Y; z = inPt.Z;

            // First step of q * p * conj(q), with the point taken as a pure quaternion (0, p).
            // term4 is the scalar part of q * p.
            term4 = -(this.m_V.I * x + this.m_V.J * y + this.m_V.K * z);

            // Vector part of q * p: S*p + V x p.
            inVec3[0] = this.m_S * x + this.m_V.J * z - this.m_V.K * y;
            inVec3[1] = this.m_S * y + this.m_V.K * x - this.m_V.I * z;
            inVec3[2] = this.m_S * z + this.m_V.I * y - this.m_V.J * x;

            // Multiplying by the conjugate of q gives the rotated point. The point is only rotated
            // without scaling while this quaternion has unit length.
            x = this.m_S * inVec3[0] - term4 * this.m_V.I - inVec3[1] * this.m_V.K + inVec3[2] * this.m_V.J;
            y = this.m_S * inVec3[1] - term4 * this.m_V.J - inVec3[2] * this.m_V.I + inVec3[0] * this.m_V.K;
            z = this.m_S * inVec3[2] - term4 * this.m_V.K - inVec3[0] * this.m_V.J + inVec3[1] * this.m_V.I;
            return new Ralronix.Common.Mathematics.Coordinate(x, y, z);
        }

        /// <summary>
        /// Transforms <paramref name="inPt"/> by using this quaternion
        /// </summary>
        /// <param name="inPt">Point</param>
        /// <returns></returns>
        public NamedCoord3D Transform(NamedCoord3D inPt)
        {
            Ralronix.Common.Mathematics.Coordinate tmpPt = new Ralronix.Common.Mathematics.Coordinate(inPt.X, inPt.Y, inPt.Z);
            Ralronix.Common.Mathematics.Coordinate pt = Transform(tmpPt);
            // Only the coordinates are rotated; Name and Use are carried over unchanged.
            return new NamedCoord3D(pt, inPt.Name, inPt.Use);
        }

        /// <summary>
        /// Converts this quaternion into a <see cref="Matrix"/>
        /// </summary>
        /// <returns></returns>
        public Matrix GetMatrix()
        {
            double w2, x2, y2, z2, xy, xz, yz, wx, wy, wz;
            double[,] elem = new double[4, 4];

            w2 = this.m_S * this.m_S;
            x2 = this.m_V.I * this.m_V.I;
            y2 = this.m_V.J * this.m_V.J;
            z2 = this.m_V.K * this.m_V.K;
            // The w terms carry a minus sign, so the 3x3 block is the standard rotation matrix for
            // column vectors and matches Transform. For example, elem[0,1] = 2*(I*J - S*K).
            wx = -this.m_S * this.m_V.I;
            wy = -this.m_S * this.m_V.J;
            wz = -this.m_S * this.m_V.K;
            xy = this.m_V.I * this.m_V.J;
            xz = this.m_V.I * this.m_V.K;
            yz = this.m_V.J * this.m_V.K;
            // The diagonal equals 1 - 2*(J^2 + K^2) and similar only when the quaternion has unit
            // length.
            elem[0, 0] = ((w2 + x2) - y2) - z2;
            elem[0, 1] = 2.0 * (xy + wz);
            elem[0, 2] = 2.0 * (xz - wy);
            elem[1, 0] = 2.0 * (xy - wz);
            elem[1, 1] = ((w2 - x2) + y2) - z2;
            elem[1, 2] = 2.0 * (yz + wx);
            elem[2, 0] = 2.0 * (xz + wy);
            elem[2, 1] = 2.0 * (yz - wx);
            elem[2, 2] = ((w2 - x2) - y2) + z2;
            // The fourth row and column are those of the identity, so the matrix has no
            // translation.
            elem[3, 2] = elem[3, 1] = elem[3, 0] = 0.0;
            elem[0, 3] = elem[1, 3] = elem[2, 3] = 0.0;
            elem[3, 3] = 1.0;
            Matrix outMat = new Matrix(4, elem);

            return outMat;
        }

        /// <summary>
        /// Converts this quaternion into a <see cref="Transformation3D"/>
        /// </summary>
        /// <returns></returns>
        public Transformation3D GetTransformation3D()
        {
            Transformation3D outTrans = new Transformation3D(GetMatrix());
            return outTrans;
        }

        /// <summary>
        /// Converts <paramref name="inMat"/> into this quaternion
        /// </summary>
        /// <param name="inMat">Matrix</param>
        public void FromMatrix(Matrix inMat)
        {
            double trace;
            double[,] elements = new double[4, 4];
            for (int i = 0; i < 4; ++i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    elements[i, j] = inMat.GetElement(i, j);
                }
            }

            // The sum includes elements[3,3]. With a rotation matrix that has 1 there, the sum is
            // 1 + tr(R) = 4*S^2, so S = sqrt(sum) / 2.
            trace = elements[0, 0] + elements[1, 1] + elements[2, 2] + elements[3, 3];
            // This branch is taken only when S is clearly non-zero, which keeps the division by
            // m_S finite. Otherwise the largest diagonal element selects the branch.
            if (trace > 0.00000001)
            {
                m_S = System.Math.Sqrt(trace) * 0.5;
                // The signs mirror GetMatrix. For a unit quaternion this gives I = (R[2,1] -
                // R[1,2]) / (4*S).
                m_V.I = -(elements[1, 2] - elements[2, 1]) * 0.25 / m_S;
                m_V.J = -(elements[2, 0] - elements[0, 2]) * 0.25 / m_S;
                m_V.K = -(elements[0, 1] - elements[1, 0]) * 0.25 / m_S;
            }
            else if (elements[0, 0] > elements[1, 1] &&
                 elements[0, 0] > elements[2, 2])
            {
                trace = 0.5 / System.Math.Sqrt(1.0 + elements[0, 0] - elements[1, 1] - elements[2, 2]);
                m_V.I = -0.25 / trace;
                m_V.J = -(elements[0, 1] + elements[1, 0]) * trace;
                m_V.K = -(elements[0, 2] + elements[2, 0]) * trace;
                m_S = (elements[1, 2] - elements[2, 1]) * trace;
            }
            else if (elements[1, 1] >= elements[0, 0] &&
                 elements[1, 1] > elements[2, 2])
            {
                trace = 0.5 / System.Math.Sqrt(1.0 + elements[1, 1] - elements[0, 0] - elements[2, 2]);
                m_V.J = -0.25 / trace;
                m_V.I = -(elements[0, 1] + elements[1, 0]) * trace;
                m_V.K = -(elements[1, 2] + elements[2, 1]) * trace;
                m_S = (elements[2, 0] - elements[0, 2]) * trace;
            }
            else
            {
                trace = 0.5 / System.Math.Sqrt(1.0 + elements[2, 2] - elements[0, 0] - elements[1, 1]);
                m_V.K = -0.25 / trace;
                m_V.I = -(elements[0, 2] + elements[2, 0]) * trace;
                m_V.J = -(elements[1, 2] + elements[2, 1]) * trace;
                m_S = (elements[0, 1] - elements[1, 0]) * trace;
            }

            // Rescales the result to unit length.
            this.Normalize();
        }

        /// <summary>
        /// Converts <paramref name="inTrans">Transformation3D</paramref> into this quaternion
        /// </summary>
        /// <param name="inTrans">Transformation3D</param>
        public void FromTransformation3D(Transformation3D inTrans)
        {
            FromMatrix(inTrans.GetMatrix());
        }

        /// <summary>
        /// Converts <paramref name="theta"/> and <paramref name="inVec"/>  into this quaternion
        /// </summary>
        /// <param name="theta">Rotational angle</param>
        /// <param name="inVec"><see cref="Vector3D">Vector</see></param>
        public void FromAngleVector(double theta, Vector3D inVec)
        {
            // theta is in radians because it goes straight into Math.Cos and Math.Sin. A
            // zero-length inVec makes mod 0, so the vector part becomes NaN.
            double outVal, mod;
            double x = inVec.I;
            double y = inVec.J;
            double z = inVec.K;

            // Example: theta = PI/2 about (0,0,2) gives S = 0.7071 and V = (0, 0, 0.7071).
            this.m_S = System.Math.Cos(theta * 0.5);

            outVal = System.Math.Sin(theta * 0.5);
            mod = System.Math.Sqrt(x * x + y * y + z * z);

            this.m_V.I = outVal * x / mod;
            this.m_V.J = outVal * y / mod;
            this.m_V.K = outVal * z / mod;
            Normalize();
        }

        /// <summary>
        /// Converts <paramref name="inVec"/> into Z axis
        /// </summary>
        /// <param name="inVec"><see cref="Vector3D">Vector</see></param>
        public void VectorToZAxis(Vector3D inVec)
        {
            Transformation3D trans = new Transformation3D();
            trans.VectorToZAxis(inVec);
            FromTransformation3D(trans);
        }

        /// <summary>
        /// Rotates inPt the same way Transform does, but with the vector part scaled by fract and
        /// the result made unit again, so the point is turned part of the way and not shrunk.
        /// fract = 1 gives the same result as Transform.
        /// </summary>
        public Ralronix.Common.Mathematics.Coordinate LerpRotation(double fract, Ralronix.Common.Mathematics.Coordinate inPt)
        {
            double s, x, y, z, term4;
            double[] inVec3 = new double[3];
            double[] finalPt = new double[3];

            s = m_S;

            // Only the vector part is scaled, then all four parts are divided by their length. The
            // quaternion itself stays unchanged.
            inVec3[0] = m_V.I * fract;
            inVec3[1] = m_V.J * fract;
            inVec3[2] = m_V.K * fract;
            double mod = System.Math.Sqrt(s * s + inVec3[0] * inVec3[0] + inVec3[1] * inVec3[1] + inVec3[2] * inVec3[2]);
            s /= mod;
            for (int i = 0; i < 3; i++)
                inVec3[i] /= mod;

            x = inPt.X;
            y = inPt.Y;
            z = inPt.Z;

            term4 = -(inVec3[0] * x + inVec3[1] * y + inVec3[2] * z);
            finalPt[0] = s * x + inVec3[1] * z - inVec3[2] * y;
            finalPt[1] = s * y + inVec3[2] * x - inVec3[0] * z;
            finalPt[2] = s * z + inVec3[0] * y - inVec3[1] * x;

            return new Ralronix.Common.Mathematics.Coordinate(s * finalPt[0] - term4 * inVec3[0] - finalPt[1] * inVec3[2] + finalPt[2] * inVec3[1],
                                                            s * finalPt[1] - term4 * inVec3[1] - finalPt[2] * inVec3[0] + finalPt[0] * inVec3[2],
                                                            s * finalPt[2] - term4 * inVec3[2] - finalPt[0] * inVec3[1] + finalPt[1] * inVec3[0]);
        }

        public NamedCoord3D LerpRotation(double fract, NamedCoord3D inPt)
        {
            Ralronix.Common.Mathematics.Coordinate tmpPt = new Ralronix.Common.Mathematics.Coordinate(inPt.X, inPt.Y, inPt.Z);
            Ralronix.Common.Mathematics.Coordinate pt = LerpRotation(fract, tmpPt);
            return new NamedCoord3D(pt, inPt.Name, inPt.Use);
        }

        /// <summary>
        /// Writes the unit rotation axis into inVec and returns the rotation angle in radians. For
        /// example, S = cos(PI/4) returns PI/2.
        /// </summary>
        public double GetAngleVector(Vector3D inVec)
        {
            double mod;
            double[] vec = new double[3];

            // For a unit quaternion, sqrt(1 - S^2) = sin(angle/2), the length of V.
            mod = System.Math.Sqrt(1.0 - m_S * m_S);

            // Near the identity rotation sin(angle/2) approaches 0. The division is skipped there,
            // and the normalization below alone fixes the axis length.
            if (System.Math.Abs(mod) < 0.0005)
                mod = 1.0;

            vec[0] = m_V.I / mod;
            vec[1] = m_V.J / mod;
            vec[2] = m_V.K / mod;
            // With V all zero this is 0, and the axis becomes NaN.
            mod = System.Math.Sqrt(vec[0] * vec[0] + vec[1] * vec[1] + vec[2] * vec[2]);
            inVec.I = vec[0] / mod;
            inVec.J = vec[1] / mod;
            inVec.K = vec[2] / mod;

            return 2 * System.Math.Acos(m_S);
        }
        /// <summary>
        /// Converts Euler angles into aquaternion
        /// </summary>
        /// <param name="angX">Rotational angle about X-axis</param>
        /// <param name="angY">Rotational angle about Y-axis</param>
        /// <param name="angZ">Rotational angle about Z-axis</param>
        public void CreateFromEuler(double angX, double angY, double angZ)
        {
            /* Convert a rotation about the x-axis. */
            this.m_S = System.Math.Cos(angX * 0.5);
            this.m_V.I = System.Math.Sin(angX * 0.5);
            this.m_V.J = 0.0;
            this.m_V.K = 0.0;

            // The resulting rotation is qx * qy * qz. Applied to a point, it rotates about Z
            // first, then Y, then X.
            Quaternion quat2 = new Quaternion(
                    System.Math.Cos(angY * 0.5),
                    new Vector3D(
                        0.0,
                        System.Math.Sin(angY * 0.5),
                        0.0));

            /* Concatenate the y axis rotation angle. */
            PostMultiply(quat2);
            Normalize();

            /* Concatenate the z axis rotation angle. */
            quat2 = new Quaternion(System.Math.Cos(angZ * 0.5), new Vector3D(0.0, 0.0, System.Math.Sin(angZ * 0.5)));
            PostMultiply(quat2);
            Normalize();
        }
    }
}
