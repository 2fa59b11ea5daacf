/*
 * Measures a circular hole edge with a scanner controller. It can first take eight surface
 * measurements around the nominal circle and fit a plane to them. It then queues a group of
 * parallel scan lines across the hole, keeps the points above a quality limit and fits a cylinder
 * edge to them. Execute starts the work, and the controller's OnMeasuredSurface, OnScanData,
 * OnScanDone, OnGroupDone and OnStop handlers carry it forward, with _tid matching a group-done
 * event to the group this action started. Handlers are added for each phase and removed when it
 * ends, fails or is stopped, and _findHole and _scanningHole record which set is live. Results and
 * errors go out through FireEventDone, and each accepted scan batch through FireEventProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ralronix.CLR.MathLibCS;
using System.IO;
using Ralronix.CLR.Core;
using System.Drawing.Design;
using System.ComponentModel;
using Ralronix.CLR.Comm;

namespace Ralronix.CLR.Controller
{
	///<summary>
	///</summary>
	public class CircleScanAction : Action,IPointConverter,IVectorConverter
	{
		///<summary>
		///</summary>
		public CircleScanAction()
		{ }
		///<summary>
		/// The required quality for returned points
		///</summary>
		[Category("Parameters"), Description("The required quality for returned points")]
		public double RequiredQuality
		{
			// Points are kept only when their quality is strictly greater than this value; the
			// default is 30.
			set { _rRequiredQuality = value; }
			get { return _rRequiredQuality; }
		}
		///<summary>
		/// The name for the results
		///</summary>
		[Category("Parameters"), Description("The name for the results")]
		public string Label
		{
			set { _sLabel = value; }
			get { return _sLabel; }
		}
		///<summary>
		/// The X position
		///</summary>
		[Category("Circle Location"), Description("The X position"), TypeConverter(typeof(Point3DConverter))]
		public double X
		{
			set { _rX = value; }
			get { return _rX; }
		}
		///<summary>
		/// The Y position
		///</summary>
		[Category("Circle Location"), Description("The Y position"), TypeConverter(typeof(Point3DConverter))]
		public double Y
		{
			set { _rY = value; }
			get { return _rY; }
		}
		///<summary>
		/// The Z position
		///</summary>
		[Category("Circle Location"), Description("The Z position"), TypeConverter(typeof(Point3DConverter))]
		public double Z
		{
			set { _rZ = value; }
			get { return _rZ; }
		}
		///<summary>
		/// The normal vector in X direction
		///</summary>
		[Category("Circle Orientation"), Description("The normal vector in X direction"), TypeConverter(typeof(Point3DConverter))]
		public double I
		{
			set { _rI = value; }
			get { return _rI; }
		}
		///<summary>
		/// The normal vector in Y direction
		///</summary>
		[Category("Circle Orientation"), Description("The normal vector in Y direction"), TypeConverter(typeof(Point3DConverter))]
		public double J
		{
			set { _rJ = value; }
			get { return _rJ; }
		}
		///<summary>
		/// The normal vector in Z direction
		///</summary>
		[Category("Circle Orientation"), Description("The normal vector in Z direction"), TypeConverter(typeof(Point3DConverter))]
		public double K
		{
			set { _rK = value; }
			get { return _rK; }
		}
		///<summary>
		/// The design radius of the circle
		///</summary>
		[Category("Circle Parameters"), Description("The design radius of the circle"), TypeConverter(typeof(LinearConverter))]
		public double Radius
		{
			set { _rR = value; }
			get { return _rR; }
		}
		///<summary>
		/// The angular point spacing requested
		///</summary>
		[Category("Parameters"), Description("The angular point spacing requested"), TypeConverter(typeof(AngleConverter))]
		public double PointSpacing
		{
			// SetParameters converts this as an angle. CalcScanLines uses it as the lower bound of
			// the used spacing and to choose how many passes each line gets, and the group-done
			// handler uses it for the neighbour gap limit.
			set { _rPointSpacing = value; }
			get { return _rPointSpacing; }
		}
		///<summary>
		/// The cosine of the angle to compare for surface normal rejection
		///</summary>
		[Category("Parameters"), Description("The cosine of the angle to compare for surface normal rejection"), TypeConverter(typeof(LinearConverter))]
		public double AngleCompare
		{
			// Compared with the cosine between each point's estimated surface normal and the line
			// of sight to the center; only points below it reach the second fit.
			set { _rAngleCompare = value; }
			get { return _rAngleCompare; }
		}
		///<summary>
		/// The distance on outside of the circle to scan
		///</summary>
		[Category("Parameters"), Description("The distance on outside of the circle to scan"), TypeConverter(typeof(LinearConverter))]
		public double OuterCoverage
		{
			// Added to Radius both for the eight-point search circle and for the half-width of the
			// square the scan lines cover.
			set { _rOuterCoverage = value; }
			get { return _rOuterCoverage; }
		}
		///<summary>
		/// The line count
		///</summary>
		[Category("Parameters"), Description("The line count")]
		public int LineCount
		{
			// Zero queues no scan lines; one gives a single line along one edge of the scanned
			// square.
			set { _nLineCount = value; }
			get { return _nLineCount; }
		}
		///<summary>
		/// The stacking value
		///</summary>
		[Category("Parameters"), Description("The stacking value")]
		public int Stacking
		{
			set { _nStacking = value; }
			get { return _nStacking; }
		}
		///<summary>
		/// The decimation value
		///</summary>
		[Category("Parameters"), Description("The decimation value")]
		public int Decimation
		{
			set { _nDecimation = value; }
			get { return _nDecimation; }
		}
		///<summary>
		/// Whether or not to use doppler during the scan
		///</summary>
		[Category("Parameters"), Description("Whether or not to use doppler during the scan"), TypeConverter(typeof(BooleanConverter))]
		public bool Doppler
		{
			set { _bDoppler = value; }
			get { return _bDoppler; }
		}
		///<summary>
		/// The maximum depth the hole can be, points computed deeper are considered not on the feature
		///</summary>
		[Category("Parameters"), Description("The maximum depth the hole can be, points computed deeper are considered not on the feature"), TypeConverter(typeof(LinearConverter))]
		public double AllowedDepth
		{
			// Bounds the plane distance in the final filter, and twice this value bounds the depth
			// of wall points used to re-center the guess.
			set { _rAllowedDepth = value; }
			get { return _rAllowedDepth; }
		}
		///<summary>
		/// The points in the vicinity of the edge to be consider as part of a chamfer and are not considered on the feature
		///</summary>
		[Category("Parameters"), Description("The points in the vicinity of the edge to be consider as part of a chamfer and are not considered on the feature"), TypeConverter(typeof(LinearConverter))]
		public double ChamferEdge
		{
			// Points closer than this to the fitted edge circle are left out of the second fit.
			set { _rChamferEdge = value; }
			get { return _rChamferEdge; }
		}
		///<summary>
		/// Whether or not to search for the hole before scanning
		///</summary>
		[Category("Parameters"), Description("Whether or not to search for the hole before scanning"), TypeConverter(typeof(BooleanConverter))]
		public bool HoleSearch
		{
			set { _bHoleSearch = value; }
			get { return _bHoleSearch; }
		}
		///<summary>
		/// The noise floor value used to determine reflections
		///</summary>
		[Category("Parameters"), Description("The noise floor value used to determine reflections")]
		public double ReflectionNoiseFloor
		{
			set { _rReflectionNoiseFloor = value; }
			get { return _rReflectionNoiseFloor; }
		}
		///<summary></summary>
		public override void Execute(ClrController controller)
		{
			//Hold onto the controller for some uses..
			_scanningHole = false;
			// Both flags are reset so a reused action starts without stale handler state.
			_findHole = false;
			_controller = controller;
			// Stays subscribed across both phases so a stop during the search or the scan can
			// remove whichever handlers are live and report.
			_controller.OnStop += new EventHandler<ClrEventArgs>(controller_OnStop);
			// With the search on, ScanHole gets the center and normal from the eight-point plane
			// fit instead of straight from the properties.
			if (_bHoleSearch)
			{
				FindHole();
			}
			else
			{
				ScanHole(false, _rX, _rY, _rZ, _rI, _rJ, _rK);
			}
		}

		private void FindHole()
		{
			// Set before subscribing so controller_OnStop knows to remove the search handlers.
			_findHole = true;
			_findHolePoints = new AsiPoint3DCollection();
			//Search for the hole with eight points around the circle
			_controller.OnMeasuredSurface += new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredSurface);
			_controller.OnGroupDone += new EventHandler<ClrEventArgs>(_controllerFindHole_OnGroupDone);
			// StartGroup gives a positive transaction id on success and a negative error code on
			// failure. EndGroup then replaces _tid with the id that OnGroupDone later reports.
			_tid = _controller.StartGroup();
			if (_tid > 0)
			{
				// Builds an orthonormal frame in the circle's plane: v1 is any vector
				// perpendicular to the normal, and v2 is normal × v1.
				AsiVector3D normal = new AsiVector3D(_rI, _rJ, _rK);
				normal.UnitizeThis();
				AsiVector3D v1 = normal.PerpendicularVector();
				v1.UnitizeThis();
				AsiVector3D v2 = normal.Cross(v1);
				v2.UnitizeThis();
				AsiPoint3D center = new AsiPoint3D(_rX, _rY, _rZ);
				// 0.7071067811865476 is cos 45°, so the eight targets lie at 45° steps on a circle
				// of radius Radius + OuterCoverage. With Radius 1 and OuterCoverage 0.5, the
				// diagonal targets sit 1.5 × 0.7071 ≈ 1.0607 along each axis.
				double ratio = (_rOuterCoverage + _rR) * 0.7071067811865476;
				AsiPoint3D p1 = center + (v1 * ratio) + (v2 * ratio);
				AsiPoint3D p2 = center + (v1 * (_rOuterCoverage + _rR));
				AsiPoint3D p3 = center + (v1 * ratio) + (v2 * -ratio);
				AsiPoint3D p4 = center + (v2 * -(_rOuterCoverage + _rR));
				AsiPoint3D p5 = center + (v1 * -ratio) + (v2 * -ratio);
				AsiPoint3D p6 = center + (v1 * -(_rOuterCoverage + _rR));
				AsiPoint3D p7 = center + (v1 * -ratio) + (v2 * ratio);
				AsiPoint3D p8 = center + (v2 * (_rOuterCoverage + _rR));
				// Each target is turned into azimuth, elevation and range, the head is pointed
				// there, and one surface measurement is queued in the group. The replies arrive
				// through _controller_OnMeasuredSurface.
				AzElRange temp = new AzElRange(p1);
				_controller.SetPosition(temp.Range, temp.Az, temp.El);
				_controller.MeasureSurface();
				temp = new AzElRange(p2);
				_controller.SetPosition(temp.Range, temp.Az, temp.El);
				_controller.MeasureSurface();
				temp = new AzElRange(p3);
				_controller.SetPosition(temp.Range, temp.Az, temp.El);
				_controller.MeasureSurface();
				temp = new AzElRange(p4);
				_controller.SetPosition(temp.Range, temp.Az, temp.El);
				_controller.MeasureSurface();
				temp = new AzElRange(p5);
				_controller.SetPosition(temp.Range, temp.Az, temp.El);
				_controller.MeasureSurface();
				temp = new AzElRange(p6);
				_controller.SetPosition(temp.Range, temp.Az, temp.El);
				_controller.MeasureSurface();
				temp = new AzElRange(p7);
				_controller.SetPosition(temp.Range, temp.Az, temp.El);
				_controller.MeasureSurface();
				temp = new AzElRange(p8);
				_controller.SetPosition(temp.Range, temp.Az, temp.El);
				_controller.MeasureSurface();
				_tid = _controller.EndGroup();
			}
			// Covers a failed StartGroup or EndGroup: the search handlers and OnStop are removed,
			// and an empty result carrying the error code is reported, so no scan follows.
			if (_tid < 0)
			{
				_controller.OnMeasuredSurface -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredSurface);
				_controller.OnGroupDone -= new EventHandler<ClrEventArgs>(_controllerFindHole_OnGroupDone);
				_controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
				_findHole = false;
				ClrError clrError = (ClrError)_tid;
				ScanActionData args = new ScanActionData(Label, 0, new MList<AzElRangeQuality>(), clrError, ClrController.ErrorLookup(clrError));
				FireEventDone(args);
			}
		}

		private void _controllerFindHole_OnGroupDone(object sender, ClrEventArgs e)
		{
			// Group-done events for other transactions are ignored.
			if (_tid == e.TransID)
			{
				_tid = 0;
				if (_controller != null)
				{
					// OnStop stays subscribed because the scan phase that follows still needs it.
					_controller.OnMeasuredSurface -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredSurface);
					_controller.OnGroupDone -= new EventHandler<ClrEventArgs>(_controllerFindHole_OnGroupDone);
					_findHole = false;
				}
				//Fix the position and orientation based on the measured points..
				var x = _rX;
				var y = _rY;
				var z = _rZ;
				var i = _rI;
				var j = _rJ;
				var k = _rK;
				bool updateCenter = false;
				// A plane needs at least three points. With fewer successful measurements, the
				// scan uses the configured center and normal and updateCenter stays false.
				if (_findHolePoints.Count > 2)
				{
					AsiPlane plane = AsiPlane.LSQ(_findHolePoints);
					// The fitted normal's sign is arbitrary, so it is flipped when it points
					// against the configured normal. The configured center is then projected onto
					// the fitted plane, and both replace the nominal values for the scan.
					if (plane != null)
					{
						//normalize with the initial guess
						if (plane.Vector.Dot(new AsiVector3D(i, j, k)) < 0)
							plane.Vector.IJK(-plane.Vector.I, -plane.Vector.J, -plane.Vector.K);
						var projected = plane.Project(new AsiPoint3D(x, y, z));
						x = projected.X; y = projected.Y; z = projected.Z;
						i = plane.Vector.I; j = plane.Vector.J; k = plane.Vector.K;
						updateCenter = true;
					}
				}
				ScanHole(updateCenter, x, y, z, i, j, k);
			}
		}
		private void _controller_OnMeasuredSurface(object sender, ClrEventArgsTxn<TxnClrMeasure> e)
		{
			// Failed measurements are dropped, so the plane fit may see fewer than eight points.
			if (!e.Success || e.Txn == null)
				return;
			// Only the first azimuth, elevation and range of the reply are used.
			AsiPoint3D point = new AzElRange(e.Txn.Az1, e.Txn.El1, e.Txn.Range1).ToAsiPoint3D();
			_findHolePoints.Add(point);
		}

		private void ScanHole(bool updateCenter, double x, double y, double z, double i, double j, double k)
		{
			// Set before anything is queued so a stop during group building removes the scan
			// handlers.
			_scanningHole = true;
			_updateCenter = updateCenter;
			_controller.OnScanData += new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
			_controller.OnGroupDone += new EventHandler<ClrEventArgs>(controllerScan_OnGroupDone);
			_controller.OnScanDone += new EventHandler<ClrEventArgs>(_controller_OnScanDone);
			//Build the user scan group now...
			_tid = _controller.StartGroup();
			if (_tid > 0)
			{
				// _guess keeps the center and normal used to plan the lines. The fit stage starts
				// from it and writes it to the point file header.
				_guess = new AsiCircle(new AsiPoint3D(x, y, z), new AsiVector3D(i, j, k), _rR);
				// CalcScanLines also sets _nbScansPerLine and _usedPointSpacing, which the
				// group-done handler needs to regroup and de-duplicate the points.
				MList<UserScanLine> lines = CalcScanLines(x, y, z, i, j, k);
				// Holds one point list per queued pass, in queue order. _onScan, advanced by each
				// OnScanDone, picks the list that incoming scan data goes to.
				_actionPoints = new MList<AzElRangeQuality>[lines.Count];
				_onScan = 0;
				for (int n = 0; n < lines.Count; ++n)
				{
					_actionPoints[n] = new MList<AzElRangeQuality>();
					UserScanLine usl = lines[n];
					_tid = _controller.ScanLine(usl.ConvertTo(false));
					// A zero or negative id stops queuing further lines, but the group is still
					// ended below.
					if (_tid <= 0) { break; }
				}
				// An error from ScanLine is kept over EndGroup's result; otherwise _tid becomes
				// the group's id.
				int endTid = _controller.EndGroup();
				if (_tid > 0)
					_tid = endTid;
			}
			// On failure, all scan handlers and OnStop are removed and an empty result with the
			// error is reported.
			if (_tid < 0)
			{
				_controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
				_controller.OnGroupDone -= new EventHandler<ClrEventArgs>(controllerScan_OnGroupDone);
				_controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
				_controller.OnScanDone -= new EventHandler<ClrEventArgs>(_controller_OnScanDone);
				_scanningHole = false;
				ClrError clrError = (ClrError)_tid;
				ScanActionData args = new ScanActionData(Label, 0, new MList<AzElRangeQuality>(), clrError, ClrController.ErrorLookup(clrError));
				FireEventDone(args);
			}
		}

		private void _controller_OnScanDone(object sender, ClrEventArgs e)
		{
			// Moves later scan data to the next pass's list, so each pass's data must arrive
			// before that pass's OnScanDone.
			_onScan++;
		}

		/// <summary>
		/// Removes only the handler sets whose flag is on. It then reports an empty circle and no
		/// points with the stop event's error, leaving the action ready for another Execute.
		/// </summary>
		private void controller_OnStop(object sender, ClrEventArgs e)
		{
			//Clean up after ourselfs so we can be re-used
			if (_controller != null)
			{
				_controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
				if (_scanningHole)
				{
					_controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
					_controller.OnGroupDone -= new EventHandler<ClrEventArgs>(controllerScan_OnGroupDone);
					_controller.OnScanDone -= new EventHandler<ClrEventArgs>(_controller_OnScanDone);
					_scanningHole = false;
				}
				if (_findHole)
				{
					_controller.OnMeasuredSurface -= new EventHandler<ClrEventArgsTxn<TxnClrMeasure>>(_controller_OnMeasuredSurface);
					_controller.OnGroupDone -= new EventHandler<ClrEventArgs>(_controllerFindHole_OnGroupDone);
					_findHole = false;
				}
			}
			_tid = 0;
			//Calculate the result
			MList<AzElRangeQuality> ptemp = new MList<AzElRangeQuality>();
			CircleScanActionData temp = new CircleScanActionData(Label, new AsiCylinderEdge(new AsiCircle(), _rAllowedDepth, _rChamferEdge), 0, ptemp, e.Error.ErrorCode, e.Error.ErrorString);
			FireEventDone(temp);
		}

		private void controller_OnMeasuredUserScan(object sender, ClrEventArgsTxn<TxnClrScanData> e)
		{
			// Failed or empty batches add nothing and raise no progress event.
			if (!e.Success || e.Txn == null || e.Txn.ScanData == null)
				return;
			//Filter out the low quality points a little bit and copy
			//the remaining points into our final list as AzElRangeQuality objects
			MList<AzElRangeQuality> sdata = new MList<AzElRangeQuality>();
			foreach (AzElRangeVectorQuality value in e.Txn.ScanData)
			{
				// Strictly greater, so a point equal to RequiredQuality is dropped.
				if (value.Quality > _rRequiredQuality)
				{
					AzElRangeQuality temp = new AzElRangeQuality(value.Point, value.Quality);
					// Each point goes to the list of the pass now running and also into sdata,
					// which holds only this batch.
					_actionPoints[_onScan].Add(temp);
					sdata.Add(temp);
				}
			}
			//Send off an event with our points
			{
				// The progress event carries only this batch's accepted points, not everything
				// collected so far.
				ScanActionData temp = new ScanActionData(Label, 0, sdata, e.Error.ErrorCode, e.Error.ErrorString);
				FireEventProgress(temp);
			}
		}

		///<summary></summary>
		public static bool CalculateCircleEdge(string strFileName, MList<AzElRangeQuality> thePoints,
			 AsiCircle guess, double allowedDepth, double chamferEdge, double angleCompare, bool updateCenter, out AsiCylinderEdge resultCircle, out double quality, out MList<AzElRangeQuality> filteredThePoints)
		{
			//Transform the input points into a point cloud
			AsiCylinderEdge resultInit = new AsiCylinderEdge(guess, allowedDepth, 0);
			// Fits in two passes. The first least-squares fit runs on the depth-screened cloud.
			// The second runs only on the points that pass the geometry and angle filters of the
			// first result; those points are written to strFileName and returned in
			// filteredThePoints. resultInit starts from guess with a zero chamfer, and tempInit
			// keeps a one-to-one index match with thePoints.
			AsiPoint3DCollection tempInit = new AsiPoint3DCollection();
			for (int i = 0; i < thePoints.Count; ++i)
			{
				tempInit.Add(thePoints[i].ToAsiPoint3D());
			}
			AsiPoint3DCollection temp = tempInit;
			//Adjust the center axially...
			if (updateCenter)
			{
				temp = new AsiPoint3DCollection();
				// The normal is turned to point the same way as the line from the origin to the
				// guessed center, so a positive ndotv below measures depth past the circle's plane
				// along that line.
				AsiVector3D vguess = new AsiVector3D(new AsiPoint3D(0, 0, 0), guess.Center);
				AsiVector3D normal = new AsiVector3D(guess.Normal.I, guess.Normal.J, guess.Normal.K);
				if (vguess.Dot(normal) < 0)
					normal.IJK(-normal.I, -normal.J, -normal.K);
				normal.UnitizeThis();
				AsiPoint3DCollection normalFiltered = new AsiPoint3DCollection();
				foreach (AsiPoint3D p in tempInit)
				{
					AsiVector3D vguessp = new AsiVector3D(guess.Center, p);
					double ndotv = vguessp.Dot(normal);
					// Points more than 0.001 but at most twice allowedDepth past the plane count
					// as wall points and also feed the center estimate. Points at or in front of
					// the plane are kept for the fit only, and deeper ones are dropped. With
					// allowedDepth 1, a point 1.5 deep is a wall point and one 2.5 deep is
					// dropped.
					if (ndotv > 0.001 && ndotv <= allowedDepth*2)
					{
						normalFiltered.Add(p);
						temp.Add(p);
					}
					else if (ndotv <= 0.001)
					{
						temp.Add(p);
					}
				}
				if (normalFiltered.Count > 0)
				{
					// The new center is AsiPoint3D.LSQ of the wall points projected back onto the
					// guessed plane, so only its position within that plane changes.
					AsiPoint3D center = AsiPoint3D.LSQ(normalFiltered);
					AsiPlane oplane = new AsiPlane(guess.Center, guess.Normal);
					center = oplane.Project(center);
					resultInit.Center.XYZ(center.X, center.Y, center.Z);
				}
			}
			//Solve the circle..
			AsiStat stats = new AsiStat();
			AsiVectorN residuals = new AsiVectorN();
			if (log.IsWarnEnabled)
				log.WarnFormat("CircleScanAction::Solve Input {0} {1} {2} {3} {4} {5} {6} {7} {8}", resultInit.Center.X,resultInit.Center.Y,resultInit.Center.Z,resultInit.Normal.I,resultInit.Normal.J,resultInit.Normal.K,resultInit.Radius,resultInit.AllowedDepth,resultInit.ChamferEdge);
			// This first fit only shapes the plane, circle and axis used for filtering below; its
			// success flag is overwritten by the second fit.
			bool success = resultInit.LeastSquares(temp, stats, residuals);
			// Any existing file with this name is overwritten, and the text is ASCII.
			StreamWriter sw = new StreamWriter(strFileName, false, System.Text.Encoding.ASCII);
			AsiPlane plane = new AsiPlane(resultInit.Center, resultInit.Normal);
			AsiCircle circle = new AsiCircle(resultInit.Center, resultInit.Normal, resultInit.Radius);
			AsiLine axis = new AsiLine(resultInit.Center, resultInit.Normal);
			temp = new AsiPoint3DCollection();
			//Filter the points and save off the result into the file..
			double tol = 0.75;
			AsiVector3D holeCenterV = new AsiVector3D(new AsiPoint3D(), resultInit.Center);
			holeCenterV.UnitizeThis();
			filteredThePoints = new MList<AzElRangeQuality>();
			// The loop walks the unscreened tempInit, so points dropped by the depth screen are
			// checked again against the refined geometry.
			for (int i = 0; i < tempInit.Count; ++i)
			{
				double planeDistance = plane.Distance(tempInit[i]);
				double circleDistance = circle.Distance(tempInit[i]);
				double axisDistance = axis.Distance(tempInit[i]);
				// Rejects points closer to the edge circle than chamferEdge, farther from the
				// plane than allowedDepth, or near the axis.
				if (circleDistance < chamferEdge ||
					planeDistance > allowedDepth ||
					axisDistance <= resultInit.Radius * tol)
				{
					//Out of range for computing the fit dump it...
					continue;
				}
				//Okay we consider it the distance here in a normalized way
				//Specification states points within an angle tolerance from the surface normal
				//to be of interest for fitting
				double ndiff = Math.Abs(axisDistance - resultInit.Radius);
				// ndiff is the distance to the cylinder wall. A point nearer the wall than the
				// plane gets the direction from the point to the axis as its surface normal;
				// otherwise it gets the plane normal. With radius 1, a point 1.02 from the axis
				// and 0.3 from the plane has ndiff 0.02 and counts as a wall point.
				AsiVector3D surfaceNormal = null;
				if (ndiff < planeDistance)
				{
					AsiPoint3D pOnCenterLine = axis.Project(tempInit[i]);
					surfaceNormal = new AsiVector3D(tempInit[i], pOnCenterLine);
				}
				else
				{
					//Plane is closest..
					surfaceNormal = new AsiVector3D((AsiVector3D)plane.Vector);
				}
				surfaceNormal.UnitizeThis();
				// holeCenterV is the unit line of sight from the origin to the fitted center. A
				// point is kept only when the cosine between its surface normal and that line is
				// below angleCompare.
				if (surfaceNormal.Dot(holeCenterV) < angleCompare)
				{
					// Each kept point is written as its integer quality followed by X, Y and Z.
					sw.WriteLine("{3},{0},{1},{2}", tempInit[i].X, tempInit[i].Y, tempInit[i].Z, (int)thePoints[i].Quality);
					temp.Add(tempInit[i]);
					filteredThePoints.Add(thePoints[i]);
				}
			}
			sw.Close();
			//Resolve the circle
			success = resultInit.LeastSquares(temp, stats, residuals);
			// Maps the standard deviation piecewise linearly onto bands: below 1e-5 gives 90–100,
			// below 1e-4 gives 80–90, below 1e-3 gives 50–80, below 0.1 gives 10–50, below 10
			// gives 0–10, and 10 or more gives 0. For example, s = 0.00055 lies halfway through
			// the third band and gives 50 + 30 × 0.5 = 65.
			quality = 0;
			double s = stats.StandardDeviation;
			if (s < 0.00001)
			{
				quality = 90 + 10 * (1 - ((s - 0) / (0.00001 - 0)));
			}
			else if (s < 0.0001)
			{
				quality = 80 + 10 * (1 - ((s - 0.00001) / (0.0001 - 0.00001)));
			}
			else if (s < 0.001)
			{
				quality = 50 + 30 * (1 - ((s - 0.0001) / (0.001 - 0.0001)));
			}
			else if (s < 0.1)
			{
				quality = 10 + 40 * (1 - ((s - 0.001) / (0.1 - 0.001)));
			}
			else if (s < 10)
			{
				quality = 0 + 10 * (1 - ((s - 0.1) / (10 - 0.1)));
			}
			// A failed fit forces quality 0, but the fitted edge is still handed back.
			if (!success) quality = 0;
			resultCircle = resultInit;
			return success;
		}

		private void controllerScan_OnGroupDone(object sender, ClrEventArgs e)
		{
			if (_tid == e.TransID)
			{
				_tid = 0;
				if (_controller != null)
				{
					_controller.OnScanData -= new EventHandler<ClrEventArgsTxn<TxnClrScanData>>(controller_OnMeasuredUserScan);
					_controller.OnGroupDone -= new EventHandler<ClrEventArgs>(controllerScan_OnGroupDone);
					// OnStop is removed here because the action is finishing.
					_controller.OnStop -= new EventHandler<ClrEventArgs>(controller_OnStop);
					_controller.OnScanDone -= new EventHandler<ClrEventArgs>(_controller_OnScanDone);
					_scanningHole = false;
				}
				//Calculate the result
				AsiCylinderEdge result = new AsiCylinderEdge(_guess, _rAllowedDepth, 0);
				// Both files share one timestamp so the raw and fit files of a run pair up. The
				// names are relative, so the files land in the working directory.
				DateTime now = DateTime.Now;
				string strFileName = string.Format("Hole-{0}-{1:D2}-{2:D2}-{3:D2}-{4:D2}-{5:D2}-{6}.txt", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);
				//Save off the points to a file for analysis
				StreamWriter sw = new StreamWriter(strFileName, false, System.Text.Encoding.ASCII);
				sw.WriteLine("# X {0} Y {1} Z {2} I {3} J {4} K {5} R {6} D {7} C {8} A {9} Update {10}",
					_guess.Center.X, _guess.Center.Y, _guess.Center.Z,
					_guess.Normal.I, _guess.Normal.J, _guess.Normal.K,
					_guess.Radius,
					_rAllowedDepth, _rChamferEdge, _rAngleCompare, _updateCenter);
				AzElRangeQuality lastPoint = null;
				AzElRangeQuality middlePoint = null;
				MList<AzElRangeQuality> coarseList = new MList<AzElRangeQuality>();
				//By line, drop duplicate points, then sort the points to account for nadir data (causes the scan
				//lines to appear out of order)
				for (int i = 0; i < _actionPoints.Length; ++i)
				{
					// Walking backwards lets RemoveAt drop the later of two neighbouring points
					// closer than half the used spacing without shifting indices still to visit.
					// With a used spacing of 0.0004, points 0.0001 apart collapse to the earlier
					// one.
					for (int j = _actionPoints[i].Count - 2; j >= 0; --j)
					{
						AsiPoint3D p1 = _actionPoints[i][j + 0].ToAsiPoint3D();
						AsiPoint3D p2 = _actionPoints[i][j + 1].ToAsiPoint3D();
						if (p1.Distance(p2) <= _usedPointSpacing / 2)
						{
							_actionPoints[i].RemoveAt(j + 1);
						}
					}
				}
				// Merges each line's passes into coarseList in along-line order.
				SortScanPoints(coarseList);
				//Copy the points over whose neighbours are within the spacing and
				//place in the output list
				MList<AzElRangeQuality> finalList = new MList<AzElRangeQuality>();
				if (coarseList.Count > 2)
				{
					// ratio is 1 minus the absolute cosine between the guessed normal and the line
					// of sight to the center. The spacing limit is widened by 1% and divided by
					// ratio, so a cosine of 0.5 doubles it. With the normal exactly along the
					// sight line, ratio is 0 and no division is made.
					double ratio = 1 - Math.Abs(((AsiVector3D)_guess.Normal).Dot(new AsiUnitVector3D(new AsiPoint3D(), _guess.Center)));
					double spacing = _rPointSpacing * 1.01;
					if (ratio > 0) spacing /= ratio;
					// A three-point window keeps the middle point only when both its gaps are
					// below the limit. Isolated points are dropped, and the first and last points
					// of coarseList are never kept. The window runs across line boundaries.
					lastPoint = coarseList[0];
					middlePoint = coarseList[1];
					for (int j = 2; j < coarseList.Count; ++j)
					{
						AsiPoint3D currPoint = coarseList[j].ToAsiPoint3D();
						AsiPoint3D lastPoint2 = middlePoint.ToAsiPoint3D();
						AsiPoint3D lastPoint1 = lastPoint.ToAsiPoint3D();
						if (lastPoint1.Distance(lastPoint2) < spacing &&
							lastPoint2.Distance(currPoint) < spacing)
						{
							finalList.Add(middlePoint);
							// Kept points are logged with a Q before the quality.
							sw.WriteLine("Q{3},{0},{1},{2}", lastPoint2.X, lastPoint2.Y, lastPoint2.Z, (int)middlePoint.Quality);
						}
						lastPoint = middlePoint;
						middlePoint = coarseList[j];
					}
				}
				sw.Close();
				strFileName = string.Format("HoleFit-{0}-{1:D2}-{2:D2}-{3:D2}-{4:D2}-{5:D2}-{6}.txt", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Millisecond);
				double quality;
				MList<AzElRangeQuality> filteredPts;
				//5. filter points and determine the circle
				bool success = CalculateCircleEdge(strFileName, finalList,
					_guess, _rAllowedDepth, _rChamferEdge, _rAngleCompare, _updateCenter, out result, out quality,out filteredPts);
				// A failed fit becomes a circle-fit error on the done event; otherwise the group's
				// own error code and text are passed through.
				if (!success)
				{
					e.Error.ErrorCode = ClrError.ERR_ACT_ERROR_CIRCLESCAN_CIRCLEFIT;
					e.Error.ErrorString = ClrController.ErrorLookup(e.Error.ErrorCode);
				}
				CircleScanActionData ae = new CircleScanActionData(Label, result, quality, filteredPts, e.Error.ErrorCode, e.Error.ErrorString);
				FireEventDone(ae);
			}
		}
		private void SortScanPoints(MList<AzElRangeQuality> thePoints)
		{
			// Each run of _nbScansPerLine consecutive pass lists belongs to one nominal line, in
			// the order CalcScanLines queued them.
			for (int i = 0; i < _actionPoints.Length; i += _nbScansPerLine)
			{
				SortSingleScan(thePoints, i);
			}
		}

		/// <summary>
		/// Pairs a point with its projected distance. An instance also serves as the comparer and
		/// orders by ascending Distance.
		/// </summary>
		private class SortPoint : IComparer
		{
			public AzElRangeQuality Point;
			public double Distance;

			int IComparer.Compare(object x, object y)
			{
				SortPoint p = x as SortPoint;
				SortPoint p1 = y as SortPoint;
				if (p.Distance < p1.Distance)
					return -1;
				else if (p.Distance > p1.Distance)
					return 1;
				else
					return 0;
			}
		}
		private void SortSingleScan(MList<AzElRangeQuality> thePoints, int index)
		{
			// A pass that kept no point above the quality limit has no ends to give a direction.
			int first = index;
			// The search stops at the group's last pass. With every pass empty, first lands on an
			// empty list and the else branch adds the equally empty first pass.
			while (first < index + _nbScansPerLine - 1 && _actionPoints[first].Count == 0)
				first++;
			if (_nbScansPerLine > 1 && _actionPoints[first].Count > 0)
			{
				// The points are ordered by their projection onto the direction from the first to
				// the last point of the group's first scan that has points. This restores the
				// along-line order across the merged passes.
				AsiPoint3D p1 = _actionPoints[first][0].ToAsiPoint3D();
				AsiPoint3D p2 = _actionPoints[first][_actionPoints[first].Count - 1].ToAsiPoint3D();
				AsiVector3D v2 = new AsiVector3D(p1, p2);
				//Set the origin of the system to the first point
				v2.UnitizeThis();
				// size counts every point in the group so one array can hold them all.
				int size = 0;
				for (int i = 0; i < _nbScansPerLine; i++)
				{
					size += _actionPoints[index + i].Count;
				}
				if (size > 0)
				{
					SortPoint[] sortPoints = new SortPoint[size];
					int k = 0;
					for (int i = 0; i < _nbScansPerLine; i++)
					{
						foreach (AzElRangeQuality ptemp in _actionPoints[index + i])
						{
							sortPoints[k] = new SortPoint();
							sortPoints[k].Point = ptemp;
							AsiVector3D v = new AsiVector3D(p1, ptemp.ToAsiPoint3D());
							sortPoints[k].Distance = v2.Dot(v);
							k++;
						}
					}
					// size > 0 guarantees sortPoints[0] exists to act as the comparer. Array.Sort
					// is not stable, so points with equal projection may change order.
					Array.Sort(sortPoints, sortPoints[0]);
					for (int i = 0; i < sortPoints.Length; i++)
					{
						thePoints.Add(sortPoints[i].Point);
					}
				}
			}
			else
			{
				// With one pass per line, this adds that pass's points unchanged.
				foreach (AzElRangeQuality ptemp in _actionPoints[index])
				{
					thePoints.Add(ptemp);
				}
			}
		}
		///<summary></summary>
		public override bool SetParameters(string[] substrs)
		{
			bool bResult = false;
			// Field layout: [1] label, [2–4] center, [5–7] normal, [8] radius, [9] line count,
			// [10] angle cosine, [11] outer coverage, [12] point spacing, [13] stacking, [14]
			// decimation, [15] doppler, [16] required quality, [17] hole search. [0] is not read,
			// and extra fields are ignored.
			if (substrs.Length >= 18)
			{
				bResult = true;
				try
				{
					// Every field is parsed before any is stored, so a malformed number returns
					// false and leaves the settings unchanged. Convert uses the current culture's
					// number format.
					double x = System.Convert.ToDouble(substrs[2]);
					double y = System.Convert.ToDouble(substrs[3]);
					double z = System.Convert.ToDouble(substrs[4]);
					double i = System.Convert.ToDouble(substrs[5]);
					double j = System.Convert.ToDouble(substrs[6]);
					double k = System.Convert.ToDouble(substrs[7]);
					double r = System.Convert.ToDouble(substrs[8]);
					double a = System.Convert.ToDouble(substrs[10]);
					double o = System.Convert.ToDouble(substrs[11]);
					double s = System.Convert.ToDouble(substrs[12]);
					double q = System.Convert.ToDouble(substrs[16]);
					int d = System.Convert.ToInt32(substrs[9]);
					int m = System.Convert.ToInt32(substrs[13]);
					int n = System.Convert.ToInt32(substrs[14]);
					bool b = System.Convert.ToBoolean(substrs[15]);
					bool b2 = System.Convert.ToBoolean(substrs[17]);
					_sLabel = substrs[1];
					AsiPoint3D point = new AsiPoint3D(x, y, z);
					// Center, normal, radius and outer coverage are converted from user display
					// units, and point spacing is converted as an angle. AllowedDepth, ChamferEdge
					// and ReflectionNoiseFloor are not set here.
					point = DisplayFormat.TheInstance.UserUnitsToPointUnits(point);
					_rX = point.X;
					_rY = point.Y;
					_rZ = point.Z;
					AsiVector3D normal = new AsiVector3D(i, j, k);
					normal = DisplayFormat.TheInstance.UserUnitsToVectorUnits(normal);
					_rI = normal.I;
					_rJ = normal.J;
					_rK = normal.K;
					_rR = DisplayFormat.TheInstance.UserUnitsToLinearUnits(r);
					// AngleCompare is a cosine, so it has no unit to convert.
					_rAngleCompare = a;
					_rOuterCoverage = DisplayFormat.TheInstance.UserUnitsToLinearUnits(o);
					_rPointSpacing = DisplayFormat.TheInstance.UserUnitsToAngularUnits(s);
					_nLineCount = d;
					_nStacking = m;
					_nDecimation = n;
					_rRequiredQuality = q;
					_bDoppler = b;
					_bHoleSearch = b2;
				}
				catch (Exception)
				{
					bResult = false;
				}
			}
			return bResult;
		}
		private MList<UserScanLine> CalcScanLines(double x, double y, double z, double i, double j, double k)
		{
			// The distance from the origin to the center sets a minimum spacing that grows with
			// range: adjDensity = 0.0002 + (distance − 2) × 0.00009, which is 0.00038 at distance
			// 4. _usedPointSpacing is the larger of that and PointSpacing.
			double vectorLength = new AsiVector3D(x, y, z).Length();
			double idealDensity = 0.0002;
			double densitySlope = 0.00009;
			double idealDistance = 2;
			double adjDensity = idealDensity + (vectorLength - idealDistance) * densitySlope;
			_usedPointSpacing = adjDensity < PointSpacing ? PointSpacing : adjDensity;
			MList<UserScanLine> lines = new MList<UserScanLine>();
			AsiTransformationMatrix transform = new AsiTransformationMatrix();
			AsiVector3D normal = new AsiVector3D(i, j, k);
			normal.UnitizeThis();
			AsiPoint3D center = new AsiPoint3D(x, y, z);
			AsiVector3D position = new AsiVector3D(new AsiPoint3D(), center);
			// The X axis is normal × line of sight, perpendicular to both. When the normal lies
			// along the line of sight, the product is zero and any perpendicular is used instead.
			AsiVector3D scanXAxis = normal.Cross(position);
			if (scanXAxis.Length() <= 0)
				scanXAxis = normal.PerpendicularVector();
			scanXAxis.UnitizeThis();
			AsiVector3D scanYAxis = normal.Cross(scanXAxis);
			scanYAxis.UnitizeThis();
			double extRadius = _rR + _rOuterCoverage;
			// Lines are spread evenly across the 2 × extRadius square. With Radius 1,
			// OuterCoverage 0.5 and LineCount 4, extRadius is 1.5 and the spacing 1.0, so lines
			// sit at −1.5, −0.5, 0.5 and 1.5 from the center.
			double lineSpacing = extRadius;
			if (_nLineCount > 1)
				lineSpacing = extRadius * 2 / (_nLineCount - 1);
			//Make sure the min point is at 0 0 Z
			center = center + (scanXAxis * -extRadius) + (scanYAxis * -extRadius);
			// The transform maps local (t, u, 0) coordinates on the circle's plane, with their
			// origin at that corner, to world points.
			transform.SetTransform(center, scanXAxis, scanYAxis);
			//Caclulate the points in user space...
			AsiPoint3DCollection points = new AsiPoint3DCollection();
			// When the minimum spacing is a whole multiple or more of PointSpacing, each line is
			// scanned steps + 1 times. For example, 0.00038 / 0.0001 gives 3 extra passes and 4
			// passes per line.
			int steps = PointSpacing > 0 ? (int)(adjDensity / PointSpacing) : 0;
			_nbScansPerLine = steps > 0 ? steps + 1 : 1;
			for (int n = 0; n < _nLineCount; ++n)
			{
				//From point
				double t = 0;
				double u = n * lineSpacing;
				AsiPoint3D p1 = new AsiPoint3D(t, u, 0);
				p1 = transform.Multiply(p1);
				points.Add(p1);
				t = extRadius * 2;
				p1 = new AsiPoint3D(t, u, 0);
				p1 = transform.Multiply(p1);
				points.Add(p1);
				// Extra pass n2 starts n2 × inc before and ends n2 × inc after the base pass, with
				// inc = adjDensity / (steps + 1); with the numbers above, inc is 0.000095.
				if (steps > 0)
				{
					double inc = adjDensity / (steps + 1);
					for (int n2 = 1; n2 <= steps; ++n2)
					{
						t = n2 * -inc;
						p1 = new AsiPoint3D(t, u, 0);
						p1 = transform.Multiply(p1);
						points.Add(p1);
						t = extRadius * 2 + n2 * inc;
						p1 = new AsiPoint3D(t, u, 0);
						p1 = transform.Multiply(p1);
						points.Add(p1);
					}
				}
			}
			// Points were added as start and end pairs, base pass first and then each extra pass.
			// Each pair becomes one scan line, and a nominal line's passes stay consecutive.
			for (int n = 0; n < points.Count; n += 2)
			{
				UserScanLine sl = new UserScanLine();
				AzElRange pt = new AzElRange();
				pt.Set(points[n]);
				sl.Azimuth1 = pt.Az;
				sl.Elevation1 = pt.El;
				sl.Range1 = pt.Range;
				pt.Set(points[n + 1]);
				sl.Azimuth2 = pt.Az;
				sl.Elevation2 = pt.El;
				sl.Range2 = pt.Range;
				sl.Decimation = _nDecimation;
				sl.Doppler = _bDoppler;
				// Every line uses the used spacing, not PointSpacing directly.
				sl.PointSpacing = _usedPointSpacing;
				sl.Stacking = _nStacking;
				sl.ReflectionNoiseFloor = _rReflectionNoiseFloor;
				lines.Add(sl);
			}
			return lines;
		}
		/// <summary>
		/// Hidden from the property grid and used through IPointConverter to read and write X, Y
		/// and Z together. The getter builds a new point on each call, so edits to the returned
		/// object do not reach the fields.
		/// </summary>
		[Browsable(false)]
		public AsiPoint3D ConverterPoint
		{
			set
			{
				_rX = (value).X;
				_rY = (value).Y;
				_rZ = (value).Z;
			}
			get
			{
				return new AsiPoint3D(_rX, _rY, _rZ);
			}
		}
		/// <summary>
		/// Same arrangement for the normal I, J and K through IVectorConverter; the getter likewise
		/// returns a new vector.
		/// </summary>
		[Browsable(false)]
		public AsiVector3D ConverterVector
		{
			set
			{
				_rI = (value).I;
				_rJ = (value).J;
				_rK = (value).K;
			}
			get
			{
				return new AsiVector3D(_rI, _rJ, _rK);
			}
		}
		private string _sLabel = "CircleScan";
		private double _rX = 0;
		private double _rY = 0;
		private double _rZ = 0;
		private double _rI = 0;
		private double _rJ = 0;
		/// <summary>
		/// The default normal is +Z and the default radius is 1.
		/// </summary>
		private double _rK = 1;
		private double _rR = 1;
		private double _rAngleCompare = 0;
		private double _rRequiredQuality = 30;
		private double _rOuterCoverage = 0;
		private double _rPointSpacing = 0;
		private double _rChamferEdge = 0;
		private double _rAllowedDepth = 1;
		private int _nStacking = 1;
		private int _nLineCount = 10;
		private int _nDecimation = 96;
		/// <summary>
		/// Id of the controller group in progress. It is 0 when idle and negative after a failed
		/// StartGroup, ScanLine or EndGroup.
		/// </summary>
		private int _tid;
		private bool _bDoppler = true;
		private bool _bHoleSearch = false;
		private ClrController _controller;
		/// <summary>
		/// One list per queued pass, filled by controller_OnMeasuredUserScan and de-duplicated in
		/// place on group done.
		/// </summary>
		private MList<AzElRangeQuality>[] _actionPoints;
		private bool _scanningHole = false;
		private bool _findHole = false;
		private AsiPoint3DCollection _findHolePoints;
		private bool _updateCenter;
        private AsiCircle _guess;
		/// <summary>
		/// Counts OnScanDone events since ScanHole and indexes _actionPoints.
		/// </summary>
		private int _onScan = 0;
		/// <summary>
		/// Passes per nominal line, set by CalcScanLines and used to regroup passes when sorting.
		/// </summary>
		private int _nbScansPerLine = 1;
		private double _usedPointSpacing;
		/// <summary>
		/// Not set by SetParameters; only the property writes it, and it defaults to 0.
		/// </summary>
		private double _rReflectionNoiseFloor;
		private static readonly Ralronix.CLR.Common.ILog log = Ralronix.CLR.Common.LogManager.GetLogger("CallLog.CircleScanAction.0");
	}
}
