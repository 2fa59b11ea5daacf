/*
 * A three-component vector of doubles with components I, J and K. Operators return new vectors: *
 * with a double scales, * between two vectors gives the dot product, ^ the cross product, and +
 * and − work by component. Normalize, Scale, Copy and RotateAboutVector change the instance in
 * place; RotateAboutVector combines the dot, cross and scale operations.
 */
using System;

namespace Ralronix.Core.Math
{
    public class Vector3D : ICloneable
    {
        /// <summary>
        /// Each instance owns its array; the copy constructor and Copy copy the elements, so
        /// vectors never share storage.
        /// </summary>
        private double[] m_V = new double[3];

        /// <summary>
        /// Defaults to the unit vector along K, not the zero vector.
        /// </summary>
        public Vector3D()
        {
            m_V[0] = 0.0;
            m_V[1] = 0.0;
            m_V[2] = 1.0;
        }

        public Vector3D(Vector3D src)
        {
            for (int i = 0; i < 3; ++i)
                m_V[i] = src.m_V[i];
        }

        public Vector3D(double vX, double vY, double vZ)
        {
            m_V[0] = vX;
            m_V[1] = vY;
            m_V[2] = vZ;
        }

        /// <summary>
        /// Vector from the first point to the second, p2 − p1.
        /// </summary>
        public Vector3D(double p1X, double p1y, double p1z, double p2x, double p2y, double p2z)
        {
            m_V[0] = p2x - p1X;
            m_V[1] = p2y - p1y;
            m_V[2] = p2z - p1z;
        }

        public object Clone()
        {
            return new Vector3D(this);
        }

        public double I
        {
            get
            {
                return m_V[0];
            }
            set
            {
                m_V[0] = value;
            }
        }

        public double J
        {
            get
            {
                return m_V[1];
            }
            set
            {
                m_V[1] = value;
            }
        }

        public double K
        {
            get
            {
                return m_V[2];
            }
            set
            {
                m_V[2] = value;
            }
        }

        public double Magnitude
        {
            get
            {
                return System.Math.Sqrt(m_V[0] * m_V[0] + m_V[1] * m_V[1] + m_V[2] * m_V[2]);
            }
        }

        /// <summary>
        /// A zero vector is left unchanged, since there is no magnitude to divide by.
        /// </summary>
        public void Normalize()
        {
            double mag = System.Math.Sqrt(m_V[0] * m_V[0] + m_V[1] * m_V[1] + m_V[2] * m_V[2]);
            if (mag != 0.0)
            {
                for (int ind = 0; ind < 3; ++ind)
                {
                    m_V[ind] = m_V[ind] / mag;
                }
            }
        }

        public void Copy(Vector3D inVec)
        {
            for (int i = 0; i < 3; i++)
            {
                m_V[i] = inVec.m_V[i];
            }
        }

        public void Scale(double scale)
        {
            for (int i = 0; i < 3; ++i)
            {
                m_V[i] *= scale;
            }
        }

        /// <summary>
        /// Returns radians from 0 to π. Example: (1,0,0) and (0,1,0) have dot product 0, so the
        /// result is acos 0 = π/2.
        /// </summary>
        public double GetAngleBetweenVectors(Vector3D vector)
        {
            double dotProduct = this * vector;
            // A zero-length vector makes the divisor zero and the result NaN; the cosine is
            // held within [-1, 1] so rounding cannot push it out of range.
            double cosine = dotProduct / (this.Magnitude * vector.Magnitude);
            return (System.Math.Acos(System.Math.Max(-1.0, System.Math.Min(1.0, cosine))));
        }

        public static Vector3D operator *(Vector3D l, double scale)
        {
            return new Vector3D(
                l.m_V[0] * scale,
                l.m_V[1] * scale,
                l.m_V[2] * scale);
        }


        public static double operator *(Vector3D l, Vector3D r)
        {
            return l.m_V[0] * r.m_V[0]
                   + l.m_V[1] * r.m_V[1]
                   + l.m_V[2] * r.m_V[2];
        }

        /// <summary>
        /// Cross product l × r; (1,0,0) ^ (0,1,0) gives (0,0,1).
        /// </summary>
        public static Vector3D operator ^(Vector3D l, Vector3D r)
        {
            return new Vector3D(
                l.m_V[1] * r.m_V[2] - l.m_V[2] * r.m_V[1],
                l.m_V[2] * r.m_V[0] - l.m_V[0] * r.m_V[2],
                l.m_V[0] * r.m_V[1] - l.m_V[1] * r.m_V[0]);
        }

        public static Vector3D operator +(Vector3D l, Vector3D r)
        {
            return new Vector3D(
                l.m_V[0] + r.m_V[0],
                l.m_V[1] + r.m_V[1],
                l.m_V[2] + r.m_V[2]);
        }

        public static Vector3D operator -(Vector3D l, Vector3D r)
        {
            return new Vector3D(
                l.m_V[0] - r.m_V[0],
                l.m_V[1] - r.m_V[1],
                l.m_V[2] - r.m_V[2]);
        }


        /// <summary>
        /// Rotates this vector right-handedly by angle radians about rotVector's direction, as
        /// v·cosθ + (k × v)·sinθ + k·(k·v)·(1 − cosθ) with unit axis k. Example: (1,0,0) about
        /// (0,0,1) by π/2 gives 0 + (0,1,0) + 0 = (0,1,0). A zero axis stays zero after Normalize,
        /// leaving only v·cosθ.
        /// </summary>
        public void RotateAboutVector(Vector3D rotVector, double angle)
        {
            double cosAngle = System.Math.Cos(angle);
            double sinAngle = System.Math.Sin(angle);

            // Kept because Scale below changes this vector in place.
            Vector3D original = new Vector3D(this);
            Scale(cosAngle);

            // cross product to find vector normal
            Vector3D normRotVector = new Vector3D(rotVector);
            normRotVector.Normalize();
            // Uses the vector as it was before scaling by cos(angle).
            Vector3D crossProd = normRotVector ^ original;
            // The operator returns a new vector, so crossProd is replaced rather than scaled in
            // place.
            crossProd *= sinAngle;

            // The axial term uses the vector as it was before scaling.
            normRotVector.Scale((1.0 - cosAngle) * (normRotVector * original));

            Vector3D result = this + crossProd + normRotVector;
            // Copies the values into this instance's own array.
            Copy(result);
        }
    }
}
