/*
 * Reads and writes fixed-layout native records through byte offsets: 3D and 2D axis-aligned boxes,
 * a three-vector placement, a matrix header, a pointer map, a block manager, a database I/O record
 * and a family of attribute records. A 3D box holds lower x, y, z at offsets 0, 8, 16 and upper x,
 * y, z at 24, 32, 40. A 2D box holds lower u, v at 0, 8 and upper u, v at 16, 24. Boxes start
 * empty, with lower bounds 1E+20 and upper -1E+20, so the first point added sets both bounds.
 * Attribute records expose a type code, a type test, and count and data-pointer accessors, and
 * stored pointers are held as 32-bit ints.
 */
using System;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

internal partial class Module1
{
    /// <summary>
    /// Puts the 3D box into the empty state, with lower bounds 1E+20 and upper bounds -1E+20, so
    /// lower exceeds upper on every axis. Containment tests against such a box fail for any point
    /// whose coordinates lie well inside ±1E+20. dlm replaces both bounds on the first point it
    /// adds.
    /// </summary>
    internal unsafe static void dlk(IwExtent3d* A)
    {
        *(double*)((sbyte*)A + 16) = 1E+20;
        *(double*)((sbyte*)A + 8) = 1E+20;
        *(double*)A = 1E+20;
        *(double*)((sbyte*)A + 40) = -1E+20;
        *(double*)((sbyte*)A + 32) = -1E+20;
        *(double*)((sbyte*)A + 24) = -1E+20;
    }

    /// <summary>
    /// Does the same reset as dlk but returns A, so the reset box can be used directly in an
    /// expression.
    /// </summary>
    internal unsafe static IwExtent3d* dlf(IwExtent3d* A)
    {
        *(double*)((sbyte*)A + 16) = 1E+20;
        *(double*)((sbyte*)A + 8) = 1E+20;
        *(double*)A = 1E+20;
        *(double*)((sbyte*)A + 40) = -1E+20;
        *(double*)((sbyte*)A + 32) = -1E+20;
        *(double*)((sbyte*)A + 24) = -1E+20;
        return A;
    }

    /// <summary>
    /// Grows the 3D box to include rPoint, comparing each coordinate with the lower and upper bound
    /// of its own axis. The lower and upper checks are independent rather than chained with else,
    /// which matters for an empty box. Starting from dlk, adding (1, 2, 3) sets lower x to 1
    /// because 1 &lt; 1E+20, and sets upper x to 1 because 1 &gt; -1E+20, giving a zero-size box at
    /// that point. Adding (4, 0, 3) next moves upper x to 4 and lower y to 0.
    /// </summary>
    internal unsafe static void dlm(IwExtent3d* A, IwVector3d* rPoint)
    {
        if (*(double*)rPoint < *(double*)A)
        {
            *(double*)A = *(double*)rPoint;
        }
        if (*(double*)((sbyte*)rPoint + 8) < *(double*)((sbyte*)A + 8))
        {
            *(double*)((sbyte*)A + 8) = *(double*)((sbyte*)rPoint + 8);
        }
        if (*(double*)((sbyte*)rPoint + 16) < *(double*)((sbyte*)A + 16))
        {
            *(double*)((sbyte*)A + 16) = *(double*)((sbyte*)rPoint + 16);
        }
        if (*(double*)rPoint > *(double*)((sbyte*)A + 24))
        {
            *(double*)((sbyte*)A + 24) = *(double*)rPoint;
        }
        if (*(double*)((sbyte*)rPoint + 8) > *(double*)((sbyte*)A + 32))
        {
            *(double*)((sbyte*)A + 32) = *(double*)((sbyte*)rPoint + 8);
        }
        if (*(double*)((sbyte*)rPoint + 16) > *(double*)((sbyte*)A + 40))
        {
            *(double*)((sbyte*)A + 40) = *(double*)((sbyte*)rPoint + 16);
        }
    }

    /// <summary>
    /// Returns 1 when rPoint lies inside the 3D box widened by d3dTolerance on every side, and
    /// returns 0 at the first coordinate found outside. The checks run lower x, y, z, then upper x,
    /// y, z. Example with lower x 0, upper x 10 and tolerance 0.5: x = -0.3 passes because -0.3 +
    /// 0.5 = 0.2 is not below 0. x = 10.6 fails because 10.6 - 0.5 = 10.1 exceeds 10. A negative
    /// tolerance shrinks the accepted region instead.
    /// </summary>
    internal unsafe static int dln(IwExtent3d* A, IwVector3d* rPoint, double d3dTolerance)
    {
        int b = 1;
        if (*(double*)rPoint + d3dTolerance < *(double*)A)
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)rPoint + 8) + d3dTolerance < *(double*)((sbyte*)A + 8))
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)rPoint + 16) + d3dTolerance < *(double*)((sbyte*)A + 16))
        {
            b = 0;
        }
        else if (*(double*)rPoint - d3dTolerance > *(double*)((sbyte*)A + 24))
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)rPoint + 8) - d3dTolerance > *(double*)((sbyte*)A + 32))
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)rPoint + 16) - d3dTolerance > *(double*)((sbyte*)A + 40))
        {
            b = 0;
        }
        return b;
    }

    /// <summary>
    /// Returns 1 when the two 3D boxes are separated on at least one axis, and 0 when they overlap.
    /// The comparisons are strict, so boxes whose faces just touch, such as A lower x equal to
    /// crOther upper x, count as overlapping and give 0. An empty box has lower bounds of 1E+20,
    /// above any ordinary upper bound, so it reports separation from ordinary boxes.
    /// </summary>
    internal unsafe static int dlp(IwExtent3d* A, IwExtent3d* crOther)
    {
        int b = 0;
        if (*(double*)A > *(double*)((sbyte*)crOther + 24))
        {
            b = 1;
        }
        else if (*(double*)((sbyte*)A + 8) > *(double*)((sbyte*)crOther + 32))
        {
            b = 1;
        }
        else if (*(double*)((sbyte*)A + 16) > *(double*)((sbyte*)crOther + 40))
        {
            b = 1;
        }
        else if (*(double*)((sbyte*)A + 24) < *(double*)crOther)
        {
            b = 1;
        }
        else if (*(double*)((sbyte*)A + 32) < *(double*)((sbyte*)crOther + 8))
        {
            b = 1;
        }
        else if (*(double*)((sbyte*)A + 40) < *(double*)((sbyte*)crOther + 16))
        {
            b = 1;
        }
        return b;
    }

    /// <summary>
    /// Returns 1 when A lies wholly within crOther on all three axes: each lower bound of A is at
    /// least crOther's, and each upper bound is at most crOther's. Equal bounds count as inside,
    /// and no tolerance is applied.
    /// </summary>
    internal unsafe static int dlq(IwExtent3d* A, IwExtent3d* crOther)
    {
        int b = 1;
        if (*(double*)A < *(double*)crOther)
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)A + 8) < *(double*)((sbyte*)crOther + 8))
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)A + 16) < *(double*)((sbyte*)crOther + 16))
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)A + 24) > *(double*)((sbyte*)crOther + 24))
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)A + 32) > *(double*)((sbyte*)crOther + 32))
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)A + 40) > *(double*)((sbyte*)crOther + 40))
        {
            b = 0;
        }
        return b;
    }

    /// <summary>
    /// Writes into rResult the smallest box that encloses both A and crOther, taking the lower of
    /// the two lower bounds and the higher of the two upper bounds on each axis. Each output field
    /// is written only after its two inputs for that same field are read, and no later step reads
    /// it again, so rResult may be the same pointer as A or crOther. An empty input leaves the
    /// other box's bounds as they are, since 1E+20 never wins a minimum and -1E+20 never wins a
    /// maximum against ordinary values.
    /// </summary>
    internal unsafe static void dlt(IwExtent3d* A, IwExtent3d* crOther, IwExtent3d* rResult)
    {
        double minimum;
        if (*(double*)A < *(double*)crOther)
        {
            minimum = *(double*)A;
        }
        else
        {
            minimum = *(double*)crOther;
        }
        *(double*)rResult = minimum;
        double maximum;
        if (*(double*)((sbyte*)A + 24) > *(double*)((sbyte*)crOther + 24))
        {
            maximum = *(double*)((sbyte*)A + 24);
        }
        else
        {
            maximum = *(double*)((sbyte*)crOther + 24);
        }
        *(double*)((sbyte*)rResult + 24) = maximum;
        double minimum2;
        if (*(double*)((sbyte*)A + 8) < *(double*)((sbyte*)crOther + 8))
        {
            minimum2 = *(double*)((sbyte*)A + 8);
        }
        else
        {
            minimum2 = *(double*)((sbyte*)crOther + 8);
        }
        *(double*)((sbyte*)rResult + 8) = minimum2;
        double maximum2;
        if (*(double*)((sbyte*)A + 32) > *(double*)((sbyte*)crOther + 32))
        {
            maximum2 = *(double*)((sbyte*)A + 32);
        }
        else
        {
            maximum2 = *(double*)((sbyte*)crOther + 32);
        }
        *(double*)((sbyte*)rResult + 32) = maximum2;
        double minimum3;
        if (*(double*)((sbyte*)A + 16) < *(double*)((sbyte*)crOther + 16))
        {
            minimum3 = *(double*)((sbyte*)A + 16);
        }
        else
        {
            minimum3 = *(double*)((sbyte*)crOther + 16);
        }
        *(double*)((sbyte*)rResult + 16) = minimum3;
        double maximum3;
        if (*(double*)((sbyte*)A + 40) > *(double*)((sbyte*)crOther + 40))
        {
            maximum3 = *(double*)((sbyte*)A + 40);
        }
        else
        {
            maximum3 = *(double*)((sbyte*)crOther + 40);
        }
        *(double*)((sbyte*)rResult + 40) = maximum3;
    }

    /// <summary>
    /// Moves every lower bound down and every upper bound up by dExpansion, so each side length
    /// grows by twice that amount. A negative value shrinks the box and can leave lower above
    /// upper. An empty box stays near ±1E+20 and so remains empty for any small expansion.
    /// </summary>
    internal unsafe static void dlz(IwExtent3d* A, double dExpansion)
    {
        *(double*)A -= dExpansion;
        *(double*)((sbyte*)A + 8) -= dExpansion;
        *(double*)((sbyte*)A + 16) -= dExpansion;
        *(double*)((sbyte*)A + 24) += dExpansion;
        *(double*)((sbyte*)A + 32) += dExpansion;
        *(double*)((sbyte*)A + 40) += dExpansion;
    }

    /// <summary>
    /// Fills B with the box size on each axis, computed as upper minus lower, and returns B. For
    /// lower (1, 2, 3) and upper (4, 6, 3) the result is (3, 4, 0). For an empty box every
    /// component is -2E+20.
    /// </summary>
    internal unsafe static IwVector3d* dma(IwExtent3d* A, IwVector3d* B)
    {
        *(double*)B = *(double*)((sbyte*)A + 24) - *(double*)A;
        *(double*)((sbyte*)B + 8) = *(double*)((sbyte*)A + 32) - *(double*)((sbyte*)A + 8);
        *(double*)((sbyte*)B + 16) = *(double*)((sbyte*)A + 40) - *(double*)((sbyte*)A + 16);
        return B;
    }

    /// <summary>
    /// Puts the 2D box into the empty state, with lower u and v at 1E+20 and upper at -1E+20, and
    /// returns A.
    /// </summary>
    internal unsafe static IwExtent2d* dmg(IwExtent2d* A)
    {
        *(double*)((sbyte*)A + 8) = 1E+20;
        *(double*)A = 1E+20;
        *(double*)((sbyte*)A + 24) = -1E+20;
        *(double*)((sbyte*)A + 16) = -1E+20;
        return A;
    }

    internal unsafe static void dmh(IwExtent2d* A)
    {
    }

    /// <summary>
    /// Applies the same four empty-state writes as dmg, but returns nothing.
    /// </summary>
    internal unsafe static void dmi(IwExtent2d* A)
    {
        *(double*)((sbyte*)A + 8) = 1E+20;
        *(double*)A = 1E+20;
        *(double*)((sbyte*)A + 24) = -1E+20;
        *(double*)((sbyte*)A + 16) = -1E+20;
    }

    /// <summary>
    /// Sets one axis of the 2D box from a 1D interval, whose doubles at offsets 0 and 8 supply the
    /// lower and upper value. lInterval 0 writes the u bounds at offsets 0 and 16. Every other
    /// value, not only 1, writes the v bounds at 8 and 24. The other axis is left untouched, and
    /// both branches return 1000.
    /// </summary>
    internal unsafe static int dmm(IwExtent2d* A, uint lInterval, IwExtent1d* crInterval)
    {
        if (lInterval == 0U)
        {
            *(double*)A = *(double*)crInterval;
            *(double*)((sbyte*)A + 16) = *(double*)((sbyte*)crInterval + 8);
        }
        else
        {
            *(double*)((sbyte*)A + 8) = *(double*)crInterval;
            *(double*)((sbyte*)A + 24) = *(double*)((sbyte*)crInterval + 8);
        }
        return 1000;
    }

    /// <summary>
    /// Returns 1 when dUValue is at or below the midpoint of the u range, and 0 when it is above.
    /// Example: a u range from 2 to 6 has midpoint (6 + 2) * 0.5 = 4, so 4 gives 1 and 4.1 gives 0.
    /// For an empty box the midpoint is (-1E+20 + 1E+20) * 0.5 = 0.
    /// </summary>
    internal unsafe static int dmn(IwExtent2d* A, double dUValue)
    {
        int b = 1;
        if (dUValue > (*(double*)((sbyte*)A + 16) + *(double*)A) * 0.5)
        {
            b = 0;
        }
        return b;
    }

    /// <summary>
    /// Applies the same midpoint test as dmn to the v range, whose bounds are at offsets 8 and 24.
    /// </summary>
    internal unsafe static int dmo(IwExtent2d* A, double dVValue)
    {
        int b = 1;
        if (dVValue > (*(double*)((sbyte*)A + 24) + *(double*)((sbyte*)A + 8)) * 0.5)
        {
            b = 0;
        }
        return b;
    }

    /// <summary>
    /// Grows the 2D box to include rPoint. As in dlm, lower and upper are checked independently, so
    /// the first point added to an empty box sets both bounds.
    /// </summary>
    internal unsafe static void dmq(IwExtent2d* A, IwVector2d* rPoint)
    {
        if (*(double*)rPoint < *(double*)A)
        {
            *(double*)A = *(double*)rPoint;
        }
        if (*(double*)((sbyte*)rPoint + 8) < *(double*)((sbyte*)A + 8))
        {
            *(double*)((sbyte*)A + 8) = *(double*)((sbyte*)rPoint + 8);
        }
        if (*(double*)rPoint > *(double*)((sbyte*)A + 16))
        {
            *(double*)((sbyte*)A + 16) = *(double*)rPoint;
        }
        if (*(double*)((sbyte*)rPoint + 8) > *(double*)((sbyte*)A + 24))
        {
            *(double*)((sbyte*)A + 24) = *(double*)((sbyte*)rPoint + 8);
        }
    }

    /// <summary>
    /// Returns 1 when rPoint is inside the 2D box widened by d2dTolerance on all sides. It stops at
    /// the first failing side, checking in the order lower u, lower v, upper u, upper v.
    /// </summary>
    internal unsafe static int dmr(IwExtent2d* A, IwVector2d* rPoint, double d2dTolerance)
    {
        int b = 1;
        if (*(double*)rPoint + d2dTolerance < *(double*)A)
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)rPoint + 8) + d2dTolerance < *(double*)((sbyte*)A + 8))
        {
            b = 0;
        }
        else if (*(double*)rPoint - d2dTolerance > *(double*)((sbyte*)A + 16))
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)rPoint + 8) - d2dTolerance > *(double*)((sbyte*)A + 24))
        {
            b = 0;
        }
        return b;
    }

    /// <summary>
    /// Returns 1 when the two 2D boxes are separated on u or v, with a fixed slack of 1E-12: a gap
    /// must exceed 1E-12 before it counts. Example: A lower u of 5.0000000000005 against crOther
    /// upper u of 5 is a gap of 5E-13, so the result is 0. The slack is absolute and does not scale
    /// with the size of the coordinates.
    /// </summary>
    internal unsafe static int dmw(IwExtent2d* A, IwExtent2d* crOther)
    {
        int b = 0;
        if (*(double*)A > *(double*)((sbyte*)crOther + 16) + 1E-12)
        {
            b = 1;
        }
        else if (*(double*)((sbyte*)A + 8) > *(double*)((sbyte*)crOther + 24) + 1E-12)
        {
            b = 1;
        }
        else if (*(double*)((sbyte*)A + 16) < *(double*)crOther - 1E-12)
        {
            b = 1;
        }
        else if (*(double*)((sbyte*)A + 24) < *(double*)((sbyte*)crOther + 8) - 1E-12)
        {
            b = 1;
        }
        return b;
    }

    /// <summary>
    /// Maps normalized factors to a point in the 2D box, computing lower plus size times the factor
    /// on each axis, then writes the point to B and returns it. Example: a u range from 2 to 6 with
    /// dNormalizedX 0.25 gives (6 - 2) * 0.25 + 2 = 3. Factors outside 0 to 1 give points outside
    /// the box.
    /// </summary>
    internal unsafe static IwVector2d* dmx(IwExtent2d* A, IwVector2d* B, double dNormalizedX, double dNormalizedY)
    {
        *(double*)B = (*(double*)((sbyte*)A + 16) - *(double*)A) * dNormalizedX + *(double*)A;
        *(double*)((sbyte*)B + 8) = (*(double*)((sbyte*)A + 24) - *(double*)((sbyte*)A + 8)) * dNormalizedY + *(double*)((sbyte*)A + 8);
        return B;
    }

    /// <summary>
    /// Returns 1 when A lies within crOther on both axes, letting each bound of A stray outward by
    /// a slack that grows with A's coordinates. The slack is (1 + |lower u| + |lower v| + |upper u|
    /// + |upper v|) * 1E-12 and is built from A alone, so a larger A tolerates more rounding.
    /// Example: A from (0, 0) to (10, 10) gives (1 + 0 + 0 + 10 + 10) * 1E-12 = 2.1E-11.
    /// </summary>
    internal unsafe static int dmz(IwExtent2d* A, IwExtent2d* crOther)
    {
        int b = 1;
        double num = *(double*)A;
        double num2 = 1.0 + Math.Abs(num);
        double num3 = *(double*)((sbyte*)A + 8);
        double num4 = num2 + Math.Abs(num3);
        double num5 = *(double*)((sbyte*)A + 16);
        double num6 = num4 + Math.Abs(num5);
        double num7 = *(double*)((sbyte*)A + 24);
        double num8 = (num6 + Math.Abs(num7)) * 1E-12;
        if (*(double*)A < *(double*)crOther - num8)
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)A + 8) < *(double*)((sbyte*)crOther + 8) - num8)
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)A + 16) > *(double*)((sbyte*)crOther + 16) + num8)
        {
            b = 0;
        }
        else if (*(double*)((sbyte*)A + 24) > *(double*)((sbyte*)crOther + 24) + num8)
        {
            b = 0;
        }
        return b;
    }

    /// <summary>
    /// Writes the union of two 2D boxes into rResult, taking the lower of the lowers and the higher
    /// of the uppers on each axis. As in dlt, each output field is written after its own inputs are
    /// read, so rResult may alias A or crOther.
    /// </summary>
    internal unsafe static void dna(IwExtent2d* A, IwExtent2d* crOther, IwExtent2d* rResult)
    {
        double minimum;
        if (*(double*)A < *(double*)crOther)
        {
            minimum = *(double*)A;
        }
        else
        {
            minimum = *(double*)crOther;
        }
        *(double*)rResult = minimum;
        double maximum;
        if (*(double*)((sbyte*)A + 16) > *(double*)((sbyte*)crOther + 16))
        {
            maximum = *(double*)((sbyte*)A + 16);
        }
        else
        {
            maximum = *(double*)((sbyte*)crOther + 16);
        }
        *(double*)((sbyte*)rResult + 16) = maximum;
        double minimum2;
        if (*(double*)((sbyte*)A + 8) < *(double*)((sbyte*)crOther + 8))
        {
            minimum2 = *(double*)((sbyte*)A + 8);
        }
        else
        {
            minimum2 = *(double*)((sbyte*)crOther + 8);
        }
        *(double*)((sbyte*)rResult + 8) = minimum2;
        double maximum2;
        if (*(double*)((sbyte*)A + 24) > *(double*)((sbyte*)crOther + 24))
        {
            maximum2 = *(double*)((sbyte*)A + 24);
        }
        else
        {
            maximum2 = *(double*)((sbyte*)crOther + 24);
        }
        *(double*)((sbyte*)rResult + 24) = maximum2;
    }

    /// <summary>
    /// Fills B with the u and v extent, computed as upper minus lower, and returns it. An empty box
    /// gives -2E+20 on each axis.
    /// </summary>
    internal unsafe static IwVector2d* dnh(IwExtent2d* A, IwVector2d* B)
    {
        *(double*)B = *(double*)((sbyte*)A + 16) - *(double*)A;
        *(double*)((sbyte*)B + 8) = *(double*)((sbyte*)A + 24) - *(double*)((sbyte*)A + 8);
        return B;
    }

    /// <summary>
    /// Returns 1 when crPoint is closer than d2dTolerance to any of the four lines through the box
    /// bounds. The checks run u against lower u, v against lower v, u against upper u, then v
    /// against upper v. Each check compares one coordinate only, so a point far outside the box
    /// along u still returns 1 if its v is within tolerance of lower v. A distance equal to the
    /// tolerance does not count, because the test is strict.
    /// </summary>
    internal unsafe static int dni(IwExtent2d* A, IwVector2d* crPoint, double d2dTolerance)
    {
        int b = 0;
        double num = *(double*)crPoint - *(double*)A;
        if (Math.Abs(num) < d2dTolerance)
        {
            b = 1;
        }
        else
        {
            double num2 = *(double*)((sbyte*)crPoint + 8) - *(double*)((sbyte*)A + 8);
            if (Math.Abs(num2) < d2dTolerance)
            {
                b = 1;
            }
            else
            {
                double num3 = *(double*)crPoint - *(double*)((sbyte*)A + 16);
                if (Math.Abs(num3) < d2dTolerance)
                {
                    b = 1;
                }
                else
                {
                    double num4 = *(double*)((sbyte*)crPoint + 8) - *(double*)((sbyte*)A + 24);
                    if (Math.Abs(num4) < d2dTolerance)
                    {
                        b = 1;
                    }
                }
            }
        }
        return b;
    }

    /// <summary>
    /// Copies the first vector of the placement, the three doubles at offsets 0, 8 and 16, into B
    /// and returns B.
    /// </summary>
    internal unsafe static IwVector3d* dnp(IwAxis2Placement* A, IwVector3d* B)
    {
        *(double*)B = *(double*)A;
        *(double*)((sbyte*)B + 8) = *(double*)((sbyte*)A + 8);
        *(double*)((sbyte*)B + 16) = *(double*)((sbyte*)A + 16);
        return B;
    }

    /// <summary>
    /// Copies the second vector of the placement, the doubles at offsets 24, 32 and 40, into B and
    /// returns B.
    /// </summary>
    internal unsafe static IwVector3d* dnq(IwAxis2Placement* A, IwVector3d* B)
    {
        *(double*)B = *(double*)((sbyte*)A + 24);
        *(double*)((sbyte*)B + 8) = *(double*)((sbyte*)A + 24 + 8);
        *(double*)((sbyte*)B + 16) = *(double*)((sbyte*)A + 24 + 16);
        return B;
    }

    /// <summary>
    /// Copies the third vector of the placement, the doubles at offsets 48, 56 and 64, into B and
    /// returns B.
    /// </summary>
    internal unsafe static IwVector3d* dnr(IwAxis2Placement* A, IwVector3d* B)
    {
        *(double*)B = *(double*)((sbyte*)A + 48);
        *(double*)((sbyte*)B + 8) = *(double*)((sbyte*)A + 48 + 8);
        *(double*)((sbyte*)B + 16) = *(double*)((sbyte*)A + 48 + 16);
        return B;
    }

    /// <summary>
    /// Fills B by calling dbg with B and the placement's second and third vectors, then calls dbi
    /// on B, and returns B.
    /// </summary>
    internal unsafe static IwVector3d* dns(IwAxis2Placement* A, IwVector3d* B)
    {
        dbg(B, (IwVector3d*)((sbyte*)A + 24), (IwVector3d*)((sbyte*)A + 48));
        dbi(B);
        return B;
    }

    internal unsafe static void dnt(IwAxis2Placement* A)
    {
    }

    /// <summary>
    /// Copies all nine doubles, the three vectors at offsets 0, 24 and 48, from source into A and
    /// returns A. The fields are copied one at a time, so A and source may be the same record.
    /// </summary>
    [SpecialName]
    internal unsafe static IwAxis2Placement* dnu(IwAxis2Placement* A, IwAxis2Placement* source)
    {
        *(double*)A = *(double*)source;
        *(double*)((sbyte*)A + 8) = *(double*)((sbyte*)source + 8);
        *(double*)((sbyte*)A + 16) = *(double*)((sbyte*)source + 16);
        *(double*)((sbyte*)A + 24) = *(double*)((sbyte*)source + 24);
        *(double*)((sbyte*)A + 24 + 8) = *(double*)((sbyte*)source + 24 + 8);
        *(double*)((sbyte*)A + 24 + 16) = *(double*)((sbyte*)source + 24 + 16);
        *(double*)((sbyte*)A + 48) = *(double*)((sbyte*)source + 48);
        *(double*)((sbyte*)A + 48 + 8) = *(double*)((sbyte*)source + 48 + 8);
        *(double*)((sbyte*)A + 48 + 16) = *(double*)((sbyte*)source + 48 + 16);
        return A;
    }

    /// <summary>
    /// Resets the placement to its default: the first vector to (0, 0, 0), the second to (1, 0, 0)
    /// and the third to (0, 1, 0). Returns A.
    /// </summary>
    internal unsafe static IwAxis2Placement* dnu(IwAxis2Placement* A)
    {
        *(double*)A = 0.0;
        *(double*)((sbyte*)A + 8) = 0.0;
        *(double*)((sbyte*)A + 16) = 0.0;
        *(double*)((sbyte*)A + 24) = 1.0;
        *(double*)((sbyte*)A + 24 + 8) = 0.0;
        *(double*)((sbyte*)A + 24 + 16) = 0.0;
        *(double*)((sbyte*)A + 48) = 0.0;
        *(double*)((sbyte*)A + 48 + 8) = 1.0;
        *(double*)((sbyte*)A + 48 + 16) = 0.0;
        return A;
    }

    /// <summary>
    /// Returns the int at offset 0 of the matrix as unsigned. dod compares this value, and the one
    /// dnx returns, against 6.
    /// </summary>
    internal unsafe static uint dnw(IwMatrix* A)
    {
        return (uint)(*(int*)A);
    }

    /// <summary>
    /// Returns the int at offset 4 of the matrix as unsigned.
    /// </summary>
    internal unsafe static uint dnx(IwMatrix* A)
    {
        return (uint)(*(int*)((sbyte*)A + 4));
    }

    internal unsafe static IwMemPool* dny(IwMatrix* A)
    {
        return null;
    }

    /// <summary>
    /// Frees, through iwos_Free, the two buffers whose addresses are stored as 32-bit ints at
    /// offsets 320 and 324. It does so only when the int at offset 0 or the int at offset 4 exceeds
    /// 6; when both are 6 or less, nothing is freed. The comparison is unsigned, so a stored -1
    /// reads as 4294967295 and counts as above 6.
    /// </summary>
    internal unsafe static void dod(IwMatrix* A)
    {
        if ((uint)(*(int*)A) > 6U || (uint)(*(int*)((sbyte*)A + 4)) > 6U)
        {
            iwos_Free((void*)*(int*)((sbyte*)A + 320), null);
            iwos_Free((void*)*(int*)((sbyte*)A + 324), null);
        }
    }

    internal unsafe static IwPolynomial* dom(IwPolynomial* A, IwPolynomial* source)
    {
        return A;
    }

    /// <summary>
    /// Returns the type code 12003, which doo also accepts.
    /// </summary>
    internal unsafe static int don(IwMapPtrToPtr* A)
    {
        return 12003;
    }

    /// <summary>
    /// Returns 1 when t equals 12003, the code don returns, or equals 11001. Returns 0 for any
    /// other value.
    /// </summary>
    internal unsafe static int doo(IwMapPtrToPtr* A, int t)
    {
        int b;
        if (12003 == t)
        {
            b = 1;
        }
        else
        {
            b = ((t == 11001) ? 1 : 0);
        }
        return b;
    }

    /// <summary>
    /// Copies the seven ints at offsets 4 through 28 from source into A and returns A. The int at
    /// offset 0 of A is left as it was.
    /// </summary>
    internal unsafe static IwMapPtrToPtr* doq(IwMapPtrToPtr* A, IwMapPtrToPtr* source)
    {
        *(int*)((sbyte*)A + 4) = *(int*)((sbyte*)source + 4);
        *(int*)((sbyte*)A + 8) = *(int*)((sbyte*)source + 8);
        *(int*)((sbyte*)A + 12) = *(int*)((sbyte*)source + 12);
        *(int*)((sbyte*)A + 16) = *(int*)((sbyte*)source + 16);
        *(int*)((sbyte*)A + 20) = *(int*)((sbyte*)source + 20);
        *(int*)((sbyte*)A + 24) = *(int*)((sbyte*)source + 24);
        *(int*)((sbyte*)A + 28) = *(int*)((sbyte*)source + 28);
        return A;
    }

    /// <summary>
    /// Calls dop on A with 100 and a null third argument.
    /// </summary>
    internal unsafe static void dor(IwMapPtrToPtr* A)
    {
        dop(A, 100U, null);
    }

    /// <summary>
    /// Calls htu on A, then calls cza on A only when bit 0 of U is set, and returns A either way.
    /// An odd U takes both steps; an even U takes only the first.
    /// </summary>
    internal unsafe static void* dos(IwMapPtrToPtr* A, uint U)
    {
        htu(A);
        if ((U & 1U) != 0U)
        {
            cza(A);
        }
        return A;
    }

    /// <summary>
    /// Returns the int at offset 16 as unsigned. dov and dox test this same field.
    /// </summary>
    internal unsafe static uint dou(IwMapPtrToPtr* A)
    {
        return (uint)(*(int*)((sbyte*)A + 16));
    }

    /// <summary>
    /// Returns 1 when the int at offset 16 is zero, and 0 otherwise.
    /// </summary>
    internal unsafe static int dov(IwMapPtrToPtr* A)
    {
        int b = 0;
        if (*(int*)((sbyte*)A + 16) == 0)
        {
            b = 1;
        }
        return b;
    }

    /// <summary>
    /// Stores newValue, cast to a 32-bit int, into the int slot whose address htt returns for key.
    /// </summary>
    internal unsafe static void dow(IwMapPtrToPtr* A, void* key, void* newValue)
    {
        *(int*)htt(A, key) = (int)newValue;
    }

    /// <summary>
    /// Returns null when the int at offset 16 is zero. Otherwise it returns a pointer with every
    /// bit set, built from ~0. The result carries no address from the map, only whether that field
    /// is nonzero.
    /// </summary>
    internal unsafe static __MY_POSITION* dox(IwMapPtrToPtr* A)
    {
        int b = 0;
        if (*(int*)((sbyte*)A + 16) != 0)
        {
            b = ~b;
        }
        return (__MY_POSITION*)b;
    }

    /// <summary>
    /// Returns the int at offset 12 as unsigned.
    /// </summary>
    internal unsafe static uint doy(IwMapPtrToPtr* A)
    {
        return (uint)(*(int*)((sbyte*)A + 12));
    }

    /// <summary>
    /// Returns the int at offset 104 of the block manager as unsigned.
    /// </summary>
    internal unsafe static uint doz(IwMemBlockMgr* A)
    {
        return (uint)(*(int*)((sbyte*)A + 104));
    }

    /// <summary>
    /// Calls dpf on A, then calls delete on A when bit 0 of U is set, and returns A in both cases.
    /// </summary>
    internal unsafe static void* dpb(IwMemBlockMgr* A, uint U)
    {
        dpf(A);
        if ((U & 1U) != 0U)
        {
            delete(A);
        }
        return A;
    }

    /// <summary>
    /// Copies the five ints at offsets 4 through 20 from source into A and returns A. Offset 0 of A
    /// is not written.
    /// </summary>
    internal unsafe static dm* dpo(dm* A, dm* source)
    {
        *(int*)((sbyte*)A + 4) = *(int*)((sbyte*)source + 4);
        *(int*)((sbyte*)A + 8) = *(int*)((sbyte*)source + 8);
        *(int*)((sbyte*)A + 12) = *(int*)((sbyte*)source + 12);
        *(int*)((sbyte*)A + 16) = *(int*)((sbyte*)source + 16);
        *(int*)((sbyte*)A + 20) = *(int*)((sbyte*)source + 20);
        return A;
    }

    /// <summary>
    /// Zeroes the two ints at offsets 0 and 4 of the list node and returns it.
    /// </summary>
    internal unsafe static IwListNode* dps(IwListNode* A)
    {
        *(int*)A = 0;
        *(int*)((sbyte*)A + 4) = 0;
        return A;
    }

    /// <summary>
    /// Returns the int at offset 4 as an IwFileType value. dpy copies this field along with the
    /// ones at 8 and 12.
    /// </summary>
    internal unsafe static IwFileType dpv(IwDatabaseIO* A)
    {
        return (IwFileType)(*(int*)((sbyte*)A + 4));
    }

    /// <summary>
    /// Turns the 32-bit int stored at offset 8 back into a pointer.
    /// </summary>
    internal unsafe static std.dn* dpw(IwDatabaseIO* A)
    {
        return (std.dn*)(*(int*)((sbyte*)A + 8));
    }

    /// <summary>
    /// Turns the 32-bit int stored at offset 12 back into a pointer.
    /// </summary>
    internal unsafe static std.dp* dpx(IwDatabaseIO* A)
    {
        return (std.dp*)(*(int*)((sbyte*)A + 12));
    }

    /// <summary>
    /// Copies from source into A the three ints at offsets 4, 8 and 12, the fields that dpv, dpw
    /// and dpx read. Offset 0 of A is left alone.
    /// </summary>
    internal unsafe static IwDatabaseIO* dpy(IwDatabaseIO* A, IwDatabaseIO* source)
    {
        *(int*)((sbyte*)A + 4) = *(int*)((sbyte*)source + 4);
        *(int*)((sbyte*)A + 8) = *(int*)((sbyte*)source + 8);
        *(int*)((sbyte*)A + 12) = *(int*)((sbyte*)source + 12);
        return A;
    }

    /// <summary>
    /// Zeroes the int at offset 0 and returns A.
    /// </summary>
    internal unsafe static IwAttributeData* dqc(IwAttributeData* A)
    {
        *(int*)A = 0;
        return A;
    }

    /// <summary>
    /// Returns the int at offset 8 of the attribute as unsigned.
    /// </summary>
    internal unsafe static uint dqf(IwAttribute* A)
    {
        return (uint)(*(int*)((sbyte*)A + 8));
    }

    /// <summary>
    /// Returns the int at offset 12 as an IwAttributeBehaviorType value.
    /// </summary>
    internal unsafe static IwAttributeBehaviorType dqg(IwAttribute* A)
    {
        return (IwAttributeBehaviorType)(*(int*)((sbyte*)A + 12));
    }

    /// <summary>
    /// This method and the next five give the attribute record three counts of zero and three null
    /// data pointers, one pointer each for int, double and character data. The typed attribute
    /// methods further down return nonzero counts and addresses inside their own records instead.
    /// </summary>
    internal unsafe static uint dqh(IwAttribute* A)
    {
        return 0U;
    }

    internal unsafe static uint dqi(IwAttribute* A)
    {
        return 0U;
    }

    internal unsafe static uint dqj(IwAttribute* A)
    {
        return 0U;
    }

    internal unsafe static int* dqk(IwAttribute* A)
    {
        return null;
    }

    internal unsafe static double* dql(IwAttribute* A)
    {
        return null;
    }

    internal unsafe static sbyte* dqm(IwAttribute* A)
    {
        return null;
    }

    /// <summary>
    /// Returns 12070, a code that every typed attribute test below also accepts.
    /// </summary>
    internal unsafe static int dqn(IwAttribute* A)
    {
        return 12070;
    }

    /// <summary>
    /// Returns 1 when t is 12070 or 11001, and 0 otherwise.
    /// </summary>
    internal unsafe static int dqo(IwAttribute* A, int t)
    {
        int b;
        if (12070 == t)
        {
            b = 1;
        }
        else
        {
            b = ((t == 11001) ? 1 : 0);
        }
        return b;
    }

    /// <summary>
    /// Calls ico on A, then calls cza on A when bit 0 of U is set, and returns A.
    /// </summary>
    internal unsafe static void* dqq(IwAttribute* A, uint U)
    {
        ico(A);
        if ((U & 1U) != 0U)
        {
            cza(A);
        }
        return A;
    }

    /// <summary>
    /// Returns the int at offset 52 as unsigned. The three counts at offsets 52, 76 and 100, and
    /// the three stored pointers at 60, 84 and 108, are each spaced 24 bytes apart, with each
    /// pointer sitting 8 bytes after one count.
    /// </summary>
    internal unsafe static uint dqt(IwGenericAttribute* A)
    {
        return (uint)(*(int*)((sbyte*)A + 52));
    }

    internal unsafe static uint dqu(IwGenericAttribute* A)
    {
        return (uint)(*(int*)((sbyte*)A + 76));
    }

    internal unsafe static uint dqv(IwGenericAttribute* A)
    {
        return (uint)(*(int*)((sbyte*)A + 100));
    }

    /// <summary>
    /// Turns the 32-bit int stored at offset 60 back into an int pointer.
    /// </summary>
    internal unsafe static int* dqw(IwGenericAttribute* A)
    {
        return (int*)(*(int*)((sbyte*)A + 60));
    }

    /// <summary>
    /// Turns the 32-bit int stored at offset 84 back into a double pointer.
    /// </summary>
    internal unsafe static double* dqx(IwGenericAttribute* A)
    {
        return (double*)(*(int*)((sbyte*)A + 84));
    }

    /// <summary>
    /// Turns the 32-bit int stored at offset 108 back into a character pointer.
    /// </summary>
    internal unsafe static sbyte* dqy(IwGenericAttribute* A)
    {
        return (sbyte*)(*(int*)((sbyte*)A + 108));
    }

    /// <summary>
    /// Returns 12073, the code dra checks first.
    /// </summary>
    internal unsafe static int dqz(IwGenericAttribute* A)
    {
        return 12073;
    }

    /// <summary>
    /// Returns 1 when t is 12073, 12070 or 11001, testing in that order, and 0 for any other value.
    /// </summary>
    internal unsafe static int dra(IwGenericAttribute* A, int t)
    {
        int b;
        if (12073 == t)
        {
            b = 1;
        }
        else
        {
            int b2;
            if (12070 == t)
            {
                b2 = 1;
            }
            else
            {
                b2 = ((t == 11001) ? 1 : 0);
            }
            b = b2;
        }
        return b;
    }

    /// <summary>
    /// Calls dqs on A, then calls cza on A when bit 0 of U is set, and returns A.
    /// </summary>
    internal unsafe static void* drc(IwGenericAttribute* A, uint U)
    {
        dqs(A);
        if ((U & 1U) != 0U)
        {
            cza(A);
        }
        return A;
    }

    /// <summary>
    /// Reports one int value. drj points at that value inside the record, and the next two methods
    /// report no double or character values.
    /// </summary>
    internal unsafe static uint drg(IwLongAttribute* A)
    {
        return 1U;
    }

    internal unsafe static uint drh(IwLongAttribute* A)
    {
        return 0U;
    }

    internal unsafe static uint dri(IwLongAttribute* A)
    {
        return 0U;
    }

    /// <summary>
    /// Returns the address of the int at offset 40 itself, not a stored pointer, so a write through
    /// it changes the value that drn reads and drm sets.
    /// </summary>
    internal unsafe static int* drj(IwLongAttribute* A)
    {
        return (int*)((sbyte*)A + 40);
    }

    internal unsafe static double* drk(IwLongAttribute* A)
    {
        return null;
    }

    internal unsafe static sbyte* drl(IwLongAttribute* A)
    {
        return null;
    }

    /// <summary>
    /// Stores lNewValue at offset 40, the slot that drj points to.
    /// </summary>
    internal unsafe static void drm(IwLongAttribute* A, int lNewValue)
    {
        *(int*)((sbyte*)A + 40) = lNewValue;
    }

    internal unsafe static int drn(IwLongAttribute* A)
    {
        return *(int*)((sbyte*)A + 40);
    }

    /// <summary>
    /// Returns 12071, the code drp checks first.
    /// </summary>
    internal unsafe static int dro(IwLongAttribute* A)
    {
        return 12071;
    }

    /// <summary>
    /// Returns 1 when t is 12071, 12070 or 11001, and 0 otherwise.
    /// </summary>
    internal unsafe static int drp(IwLongAttribute* A, int t)
    {
        int b;
        if (12071 == t)
        {
            b = 1;
        }
        else
        {
            int b2;
            if (12070 == t)
            {
                b2 = 1;
            }
            else
            {
                b2 = ((t == 11001) ? 1 : 0);
            }
            b = b2;
        }
        return b;
    }

    /// <summary>
    /// Copies the shared attribute fields through dqp, with both records cast to IwAttribute*, then
    /// copies the int at offset 40 and returns A.
    /// </summary>
    internal unsafe static IwLongAttribute* drq(IwLongAttribute* A, IwLongAttribute* source)
    {
        dqp((IwAttribute*)A, (IwAttribute*)source);
        *(int*)((sbyte*)A + 40) = *(int*)((sbyte*)source + 40);
        return A;
    }

    /// <summary>
    /// Stores pPointer at offset 40 as a 32-bit int. drw casts it back to a pointer.
    /// </summary>
    internal unsafe static void drv(IwPointerAttribute* A, void* pPointer)
    {
        *(int*)((sbyte*)A + 40) = (int)pPointer;
    }

    internal unsafe static void* drw(IwPointerAttribute* A)
    {
        return (void*)(*(int*)((sbyte*)A + 40));
    }

    /// <summary>
    /// Returns 12074, the code dry checks first.
    /// </summary>
    internal unsafe static int drx(IwPointerAttribute* A)
    {
        return 12074;
    }

    /// <summary>
    /// Returns 1 when t is 12074, 12070 or 11001, and 0 otherwise.
    /// </summary>
    internal unsafe static int dry(IwPointerAttribute* A, int t)
    {
        int b;
        if (12074 == t)
        {
            b = 1;
        }
        else
        {
            int b2;
            if (12070 == t)
            {
                b2 = 1;
            }
            else
            {
                b2 = ((t == 11001) ? 1 : 0);
            }
            b = b2;
        }
        return b;
    }

    /// <summary>
    /// Copies the shared attribute fields through dqp, then copies the 32-bit pointer slot at
    /// offset 40, and returns A.
    /// </summary>
    internal unsafe static IwPointerAttribute* drz(IwPointerAttribute* A, IwPointerAttribute* source)
    {
        dqp((IwAttribute*)A, (IwAttribute*)source);
        *(int*)((sbyte*)A + 40) = *(int*)((sbyte*)source + 40);
        return A;
    }

    /// <summary>
    /// Reports zero int values. dsf reports three double values and dsg reports zero character
    /// values.
    /// </summary>
    internal unsafe static uint dse(IwVector3dAttribute* A)
    {
        return 0U;
    }

    internal unsafe static uint dsf(IwVector3dAttribute* A)
    {
        return 3U;
    }

    internal unsafe static uint dsg(IwVector3dAttribute* A)
    {
        return 0U;
    }

    internal unsafe static int* dsh(IwVector3dAttribute* A)
    {
        return null;
    }

    /// <summary>
    /// Returns the address of the doubles at offset 40, the three values that dsl reads at 40, 48
    /// and 56, which matches the count of 3 from dsf.
    /// </summary>
    internal unsafe static double* dsi(IwVector3dAttribute* A)
    {
        return (double*)((sbyte*)A + 40);
    }

    internal unsafe static sbyte* dsj(IwVector3dAttribute* A)
    {
        return null;
    }

    /// <summary>
    /// Copies the three doubles at offsets 40, 48 and 56 into B and returns B.
    /// </summary>
    internal unsafe static IwVector3d* dsl(IwVector3dAttribute* A, IwVector3d* B)
    {
        *(double*)B = *(double*)((sbyte*)A + 40);
        *(double*)((sbyte*)B + 8) = *(double*)((sbyte*)A + 40 + 8);
        *(double*)((sbyte*)B + 16) = *(double*)((sbyte*)A + 40 + 16);
        return B;
    }

    /// <summary>
    /// Returns 12072, the code dsn checks first.
    /// </summary>
    internal unsafe static int dsm(IwVector3dAttribute* A)
    {
        return 12072;
    }

    /// <summary>
    /// Returns 1 when t is 12072, 12070 or 11001, and 0 otherwise.
    /// </summary>
    internal unsafe static int dsn(IwVector3dAttribute* A, int t)
    {
        int b;
        if (12072 == t)
        {
            b = 1;
        }
        else
        {
            int b2;
            if (12070 == t)
            {
                b2 = 1;
            }
            else
            {
                b2 = ((t == 11001) ? 1 : 0);
            }
            b = b2;
        }
        return b;
    }

    /// <summary>
    /// Reports zero int values, 14 double values through dsv, and zero character values through
    /// dsw.
    /// </summary>
    internal unsafe static uint dsu(IwDrawingAttribute* A)
    {
        return 0U;
    }

    internal unsafe static uint dsv(IwDrawingAttribute* A)
    {
        return 14U;
    }

    internal unsafe static uint dsw(IwDrawingAttribute* A)
    {
        return 0U;
    }

    internal unsafe static int* dsx(IwDrawingAttribute* A)
    {
        return null;
    }

    /// <summary>
    /// Returns the address of the double data at offset 40, where the values that dsv counts begin.
    /// </summary>
    internal unsafe static double* dsy(IwDrawingAttribute* A)
    {
        return (double*)((sbyte*)A + 40);
    }

    internal unsafe static sbyte* dsz(IwDrawingAttribute* A)
    {
        return null;
    }

    /// <summary>
    /// Returns 12077, the code dtb checks first.
    /// </summary>
    internal unsafe static int dta(IwDrawingAttribute* A)
    {
        return 12077;
    }

    /// <summary>
    /// Returns 1 when t is 12077, 12070 or 11001, and 0 otherwise.
    /// </summary>
    internal unsafe static int dtb(IwDrawingAttribute* A, int t)
    {
        int b;
        if (12077 == t)
        {
            b = 1;
        }
        else
        {
            int b2;
            if (12070 == t)
            {
                b2 = 1;
            }
            else
            {
                b2 = ((t == 11001) ? 1 : 0);
            }
            b = b2;
        }
        return b;
    }

    /// <summary>
    /// Reports eight int values, and the next two methods report no double or character values.
    /// </summary>
    internal unsafe static uint dtf(IwTagAttribute* A)
    {
        return 8U;
    }

    internal unsafe static uint dtg(IwTagAttribute* A)
    {
        return 0U;
    }

    internal unsafe static uint dth(IwTagAttribute* A)
    {
        return 0U;
    }

    /// <summary>
    /// Returns the address of the int data at offset 40. dto copies eight ints from there, offsets
    /// 40 through 68, matching the count of 8 from dtf.
    /// </summary>
    internal unsafe static int* dti(IwTagAttribute* A)
    {
        return (int*)((sbyte*)A + 40);
    }

    internal unsafe static double* dtj(IwTagAttribute* A)
    {
        return null;
    }

    internal unsafe static sbyte* dtk(IwTagAttribute* A)
    {
        return null;
    }

    /// <summary>
    /// Returns 12076, the code dtm checks first.
    /// </summary>
    internal unsafe static int dtl(IwTagAttribute* A)
    {
        return 12076;
    }

    /// <summary>
    /// Returns 1 when t is 12076, 12070 or 11001, and 0 otherwise.
    /// </summary>
    internal unsafe static int dtm(IwTagAttribute* A, int t)
    {
        int b;
        if (12076 == t)
        {
            b = 1;
        }
        else
        {
            int b2;
            if (12070 == t)
            {
                b2 = 1;
            }
            else
            {
                b2 = ((t == 11001) ? 1 : 0);
            }
            b = b2;
        }
        return b;
    }

    /// <summary>
    /// Calls ico on A, viewed as an IwAttribute*.
    /// </summary>
    internal unsafe static void dtn(IwTagAttribute* A)
    {
        ico((IwAttribute*)A);
    }

    /// <summary>
    /// Copies the shared attribute fields through dqp, then copies the eight ints at offsets 40
    /// through 68, and returns A.
    /// </summary>
    internal unsafe static IwTagAttribute* dto(IwTagAttribute* A, IwTagAttribute* source)
    {
        dqp((IwAttribute*)A, (IwAttribute*)source);
        *(int*)((sbyte*)A + 40) = *(int*)((sbyte*)source + 40);
        *(int*)((sbyte*)A + 44) = *(int*)((sbyte*)source + 44);
        *(int*)((sbyte*)A + 48) = *(int*)((sbyte*)source + 48);
        *(int*)((sbyte*)A + 52) = *(int*)((sbyte*)source + 52);
        *(int*)((sbyte*)A + 56) = *(int*)((sbyte*)source + 56);
        *(int*)((sbyte*)A + 60) = *(int*)((sbyte*)source + 60);
        *(int*)((sbyte*)A + 64) = *(int*)((sbyte*)source + 64);
        *(int*)((sbyte*)A + 68) = *(int*)((sbyte*)source + 68);
        return A;
    }

    /// <summary>
    /// Calls iau on A with 106 and nine zero arguments.
    /// </summary>
    internal unsafe static void dtp(IwTagAttribute* A)
    {
        iau(A, 106U, 0, 0, 0, 0, 0, 0, 0, 0, 0);
    }
}
