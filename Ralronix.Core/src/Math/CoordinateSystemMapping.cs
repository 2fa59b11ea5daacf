/*
 * Fits a rigid transform that carries each pair's Location1 onto its Location2 by minimising a
 * weighted sum of squared per-axis errors. MapPointSet sets up level 0 (translation) and level 1
 * (rotation angles), then calls RefineParameterLevel. That call nests the searches, so every trial
 * rotation is scored by fully re-optimising the translation through CalculateSystemError. All
 * search state lives in fields, so an instance runs one fit at a time. On success the fitted rows
 * become a ContextTransform and each pair's Error holds its residual distance; on timeout an
 * exception is thrown.
 */
using System;
using System.Collections.Generic;
using Ralronix.Common.Mathematics;

namespace Ralronix.Core.Math
{
    [Serializable]
    public class CoordinateSystemMapping
    {
        /// <summary>
        /// Steps start at Delta times half this value after a restart, so a translation step begins
        /// at 0.00001 × 512 = 0.00512 and then shrinks by halving.
        /// </summary>
        private const double DELTA_SCALE = 1024;
        private const double POS_DELTA = 0.00001;
        private const double ROT_DELTA = 4.8481368111111116e-08;
        private const int MAX_PARAM_LEVEL = 3;
        /// <summary>
        /// Caps a single walk at nine steps and sets the Count at which a parameter's step is
        /// doubled.
        /// </summary>
        private const int MANY = 8;

        int _rentrancy;
        int _timeOut = 5;   // seconds
        int _level;
        /// <summary>
        /// Only levels 0 and 1 receive parameters; _level starts at MAX_PARAM_LEVEL − 1, so the
        /// first decrement lands on the rotation level.
        /// </summary>
        Parameters[] _params = new Parameters[MAX_PARAM_LEVEL];
        MappingTransform _transform = new MappingTransform();
        DateTime _dtStarted;
        DateTime _dtStopped;
        bool _running;
        List<MatchingPointPair> _pointSet;

        /// <summary>
        /// A negative limit disables the timeout. During a run the elapsed time is measured against
        /// now; after a run the stored start and stop times are used, so the result stays fixed
        /// once MapPointSet returns. A limit of 0 counts any measurable elapsed time as a timeout.
        /// </summary>
        public bool Timeout { get {
            if (_timeOut < 0)
                return false;
            if (_running)
            {
                DateTime tNow = DateTime.Now;
                TimeSpan ts = tNow.Subtract(_dtStarted);
                return ts.TotalSeconds > _timeOut;
            }
            else
                return _dtStopped.Subtract(_dtStarted).TotalSeconds > _timeOut;
            }
        }

        /// <summary>
        /// The list is kept by reference and each pair's Error is overwritten after the fit. Every
        /// parameter starts at 0 and _transform is cleared to scale 1.
        /// </summary>
        public ContextTransform MapPointSet(ref List<MatchingPointPair> pointSet, int timeOut)
        {
            _timeOut = timeOut;
            _pointSet = pointSet;
            _level = 0;
            while (_level < MAX_PARAM_LEVEL)
                _params[_level++] = new Parameters();

            // level 0 parameters are translation
            _params[0].Add(new Parameters.Parameter(POS_DELTA));	// dx
            _params[0].Add(new Parameters.Parameter(POS_DELTA));	// dy
            _params[0].Add(new Parameters.Parameter(POS_DELTA));	// dz

            // level 1 are rotation parameters
            _params[1].Add(new Parameters.Parameter(ROT_DELTA));	// x axis rotation
            _params[1].Add(new Parameters.Parameter(ROT_DELTA));	// y axis rotation
            _params[1].Add(new Parameters.Parameter(ROT_DELTA));   // z axis rotation

            _transform.Clear();
            _level = MAX_PARAM_LEVEL - 1;
            _rentrancy = 0;

            _dtStarted = DateTime.Now;
            _running = true;
            // ssa is the final weighted error of the rotation level, and its square root becomes
            // FittingRMSError.
            double ssa = RefineParameterLevel();
            _running = false;
            _dtStopped = DateTime.Now;
            if (!this.Timeout)
            {
                foreach (MatchingPointPair pointPair in _pointSet)
                {
                    Coordinate t = Transform3D(pointPair.Location1);
                    pointPair.Error = (t - pointPair.Location2).Magnitude;
                }
                Coordinate dCoordinate = new Coordinate(_transform.dx, _transform.dy, _transform.dz);
                Coordinate[] rows = new Coordinate[3]
                {
                    new Coordinate(_transform.px, _transform.py, _transform.pz),
                    new Coordinate(_transform.qx, _transform.qy, _transform.qz),
                    new Coordinate(_transform.nx, _transform.ny, _transform.nz)
                };
                // The rows are passed as fitted, so the result's Transform3D matches this class's
                // Transform3D while the scale is 1.
                ContextTransform ctmResult = new ContextTransform(dCoordinate, rows);
                ctmResult.FittingRMSError = System.Math.Sqrt(ssa);
                return ctmResult;
            }
            else
                throw new Exception("Timed Out");
        }

        /// <summary>
        /// Steps one level down, restarts that level at half scale and refines it. The rotation
        /// level passes this method as its error function, so each rotation probe reruns the whole
        /// translation search; level 0 uses CalculateSystemError. _level is restored before
        /// returning.
        /// </summary>
        double RefineParameterLevel()
        {
            double sse = 0.0;

            if (Timeout)
                return 0.0;

            --_level;

            RestartParameters(ref _params[_level], DELTA_SCALE / 2);

            if (_level > 0)
                sse = RefineParameters(ref _params[_level], RefineParameterLevel);
            else
                sse = RefineParameters(ref _params[_level], CalculateSystemError);

            ++_level;

            return sse;
        }

        /// <summary>
        /// A negative rescale falls back to the full DELTA_SCALE. Data is kept, so each nested
        /// translation search starts from the last fitted translation.
        /// </summary>
        void RestartParameters(ref Parameters oParams, double rescale)
        {
            if (rescale < 0.0)
                rescale = DELTA_SCALE;

            foreach (Parameters.Parameter p in oParams)
                p.Restart(rescale);
        }

        /// <summary>
        /// Pattern search over one level. Each pass probes every parameter by +Delta to get Error,
        /// the drop in error, where a positive value means increasing the parameter helps. It then
        /// chooses a step of ±Correction by that sign and walks all parameters together while the
        /// error keeps falling. Steps are halved on an immediate failure or a sign flip and doubled
        /// after long successful walks. The search ends when every step is below fPace × Delta.
        /// </summary>
        double RefineParameters(ref Parameters oParams, SystemError systemError)
        {
            bool bFinished = false;
            bool bRestartGradient = false;
            bool bNewDirection = false;
            double sse = 0.0;
            double sseMin = 0.0;
            double sampledError = 0.0;
            double fPace = 2.0;
            int nItt = 0;
            _rentrancy++;

            sseMin = systemError();

            while (!bFinished && !this.Timeout)
            {
                sse = systemError();

                // calculate error
                sampledError = 0.0;

                foreach (Parameters.Parameter p in oParams)
                {
                    p.Data = p.Data + p.Delta;
                    p.Error = sse - systemError();
                    sampledError += p.Error * p.Error;
                    p.Data = p.Data - p.Delta;
                }

                sampledError = System.Math.Sqrt(sampledError);


                if (this.Timeout)
                    return 0.0;

                // first iteration to see if conditions right to run this timeout
                if (nItt == 1)
                    bRestartGradient = false;
                else
                    bRestartGradient = true;

                // nItt is the number of steps the previous walk took (0 on the first pass): 1
                // means its first step failed, more means it made progress. An error drop opposite
                // in sign to a parameter's last step means that parameter overshot.
                foreach (Parameters.Parameter p in oParams)
                {
                    if (p.Error * p.Differance < 0.0)
                    {
                        bRestartGradient = true;

                        // if not we are done
                        if (nItt == 1)
                        {
                            p.Count /= 2;
                            p.Correction *= 0.5;
                        }
                    }
                    else if (nItt > 1 && p.Differance != 0.0)
                    {
                        // Count accumulates walk lengths; once it reaches MANY = 8 (for example
                        // after two walks of four steps), each further such walk doubles the step.
                        p.Count += nItt;

                        if (p.Count >= MANY)
                            p.Correction *= 2;
                    }
                }

                // A failed first step left Data one step past the start. The loop below undoes it,
                // and the next pass re-probes with smaller steps: flipped parameters were already
                // halved above, and if none flipped, every parameter that moved is halved here.
                if (nItt == 1)
                {
                    // no gradient was changed so 
                    if (!bRestartGradient)
                    {
                        foreach (Parameters.Parameter p in oParams)
                        {
                            if (System.Math.Abs(p.Differance) > 0.0)
                                p.Correction *= 0.5;
                        }

                    }

                    foreach (Parameters.Parameter p in oParams)
                        p.Data = p.Data - p.Differance;

                    nItt = 0;
                    continue;
                }

                foreach (Parameters.Parameter p in oParams)
                {
                    if (System.Math.Abs(p.Error) < 0.000000000000000000000000000000000000001)
                        p.Differance = 0.0;
                    else if (p.Error > 0)
                        p.Differance = p.Correction;
                    else
                        p.Differance = -p.Correction;
                }

                // set flag indicating to see if parameters are changing
                bNewDirection = false;

                // run this sucker in the correct direction
                foreach (Parameters.Parameter p in oParams)
                {
                    // With fPace = 2, a parameter stops once Correction falls below 2 × Delta;
                    // halving from 512 × Delta reaches 1 × Delta after nine halvings.
                    if (System.Math.Abs(p.Differance) < fPace * p.Delta)
                        p.Differance = 0.0;
                    else
                        bNewDirection = true;
                }

                // if we are not moving then we are done
                if (!bNewDirection)
                {
                    bFinished = true;
                    continue;
                }

                // reset variables
                nItt = 0;

                // run through parameter combinations incrementing errors
                do
                {
                    // Each step records the best error so far, moves every parameter by its
                    // Differance and re-evaluates. The walk ends after the first non-improving
                    // step or after nine steps, and nItt equals the number of steps taken; when
                    // nItt > 1, the last step is undone.
                    if (this.Timeout)
                        return 0.0;

                    // make sure to keep track of best sum square error for this run
                    if (sse < sseMin)
                        sseMin = sse;

                    // update parameter
                    foreach (Parameters.Parameter p in oParams)
                        p.Data += p.Differance;

                    // calculate new system error
                    sse = systemError();

                    // run this loop so long as long as we are reducing the error in the right direction
                } while (nItt++ < MANY && sse < sseMin && sse >= 0.0);

                // back up if supposed to
                if (nItt > 1 || bFinished)
                {
                    // back up
                    sse = sseMin;

                    // revert variables
                    foreach (Parameters.Parameter p in oParams)
                        p.Data -= p.Differance;
                }
            }

            // results to ensure that object's function is recalculated for parameters provided
            sse = systemError();

            // indicate exit frame
            --_rentrancy;

            // return value of system
            return sse;
        }

        /// <summary>
        /// Builds the rotation rows as Rz(rz)·Ry(ry)·Rx(rx) from the angles in _transform;
        /// translation and scale are left untouched.
        /// </summary>
        void SetPosition()
        {
            double cosa = System.Math.Cos(_transform.rx);
            double sina = System.Math.Sin(_transform.rx);

            double cosb = System.Math.Cos(_transform.ry);
            double sinb = System.Math.Sin(_transform.ry);

            double cosr = System.Math.Cos(_transform.rz);
            double sinr = System.Math.Sin(_transform.rz);

            // set new transform
            _transform.px = cosb * cosr;
            _transform.py = sina * sinb * cosr - cosa * sinr;
            _transform.pz = cosa * sinb * cosr + sina * sinr;

            _transform.qx = cosb * sinr;
            _transform.qy = sina * sinb * sinr + cosa * cosr;
            _transform.qz = cosa * sinb * sinr - sina * cosr;

            _transform.nx = -sinb;
            _transform.ny = sina * cosb;
            _transform.nz = cosa * cosb;
        }

        /// <summary>
        /// Rotates, adds the translation and then multiplies everything by s, so the translation is
        /// scaled too; with the default s = 1 this is rigid.
        /// </summary>
        public Coordinate Transform3D(Coordinate point)
        {
            Coordinate temp = new Coordinate();;

			temp.X = _transform.px * point.X + _transform.py * point.Y + _transform.pz * point.Z + _transform.dx;
            temp.Y = _transform.qx * point.X + _transform.qy * point.Y + _transform.qz * point.Z + _transform.dy;
			temp.Z = _transform.nx * point.X + _transform.ny * point.Y + _transform.nz * point.Z + _transform.dz;

            // perform uniform scale 
            temp.X *= _transform.s;
            temp.Y *= _transform.s;
            temp.Z *= _transform.s;

            return temp;
        }

        /// <summary>
        /// Copies the parameters into _transform and returns the sum over the axes of weighted
        /// squared error divided by that axis's total weight, so each axis needs a nonzero total
        /// weight. Parameters map in reverse (item 2 to dx); with three angles ld ends at −1 and s
        /// stays 1. For one pair with weights (1,1,1) and residual (0.1,0,0), the result is 0.01.
        /// </summary>
        double CalculateSystemError()
        {
            double dx = 0.0;
            double dy = 0.0;
            double dz = 0.0;
            double value = 0.0;
            Coordinate retval = new Coordinate();
            Coordinate totalWeight = new Coordinate();

            if (this.Timeout)
                return 0.0;

            _transform.dx = _params[0].Item(2).Data;
            _transform.dy = _params[0].Item(1).Data;
            _transform.dz = _params[0].Item(0).Data;

            int ld = _params[1].Count - 1;

            _transform.rx = _params[1].Item(ld--).Data;
            _transform.ry = _params[1].Item(ld--).Data;
            _transform.rz = _params[1].Item(ld--).Data;

            if (ld == 0)
                _transform.s = _params[1].Item(0).Data;

            SetPosition();

            foreach (MatchingPointPair pointPair in _pointSet)
            {
                // transformed input points
                Coordinate t = Transform3D(pointPair.Location1);

				// calculate distance (square of) between the transformed 'moving' point set1
				// points and their matching point set2 points
                dx = (t.X - pointPair.Location2.X);
                dy = (t.Y - pointPair.Location2.Y);
                dz = (t.Z - pointPair.Location2.Z);

                // weight sum square errors
                retval.X += (dx * dx * pointPair.Weight.X);	// x frame of moving point set
                retval.Y += (dy * dy * pointPair.Weight.Y);	// y frame of moving point set
                retval.Z += (dz * dz * pointPair.Weight.Z);    // z frame of moving point set

                totalWeight += pointPair.Weight;	// normalize sum by total weight on all points
            }

            // return the weighted sum of the square errors or the error
            value = retval.X / totalWeight.X + retval.Y / totalWeight.Y + retval.Z / totalWeight.Z;

            return value;
        }

        class Parameters : List<Parameters.Parameter> 
        {
            /// <summary>
            /// Data is the current value, Delta the probe size, Correction the step length,
            /// Differance the step last applied, Error the last measured error drop and Count the
            /// accumulated walk length.
            /// </summary>
            public class Parameter
            {
                public double Data;
	            public double Original;
                public double Delta;
                public double Error;
                public double Correction;
	            public double Differance;
	            public int	Count;

	            public Parameter(double fDelta) 
	            {
		            Data = 0.0; 
		            Delta = fDelta; 
		            Error = 0.0; 
		            Original = Data; 
		            Correction = fDelta * DELTA_SCALE; 
		            Differance = 0.0;
		            Count = 0; 
	            }

	            public void Restart(double fRescale)
	            { 
		            Error = 0.0; 
		            Correction = Delta * fRescale; 
		            Differance = 0.0; Count = 0; 
	            }
            }

            /// <summary>
            /// Returns null instead of throwing when Index is out of range.
            /// </summary>
            public Parameter Item(int Index) 
            {
                int i = 0; foreach (Parameter p in this) { if (i++ == Index) return p; } return null; 
            }
        };

        class MappingTransform
        {
            public double px, py, pz, qx, qy, qz, nx, ny, nz, dx, dy, dz, rx, ry, rz, s;
            public MappingTransform()
            {
                Clear();
            }

            public void Clear()
            {
                px = py = pz = qx = qy = qz = nx = ny = nz = dx = dy = dz = rx = ry = rz = 0.0;
                s = 1.0;
            }
        }

        delegate double SystemError();
    }
}
