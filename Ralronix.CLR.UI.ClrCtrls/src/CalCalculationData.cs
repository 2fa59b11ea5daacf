/*
 * Runs the calibration calculation for one measurement session and holds what it produces.
 * PerformCalcs gathers drift-corrected measurements from the parent's views, passes them with
 * Mapper and CompOut to the CalCalc routines and to QuickCalEvaluateAxAy, then stores a confidence
 * and writes a parameter comparison file. LoadParameters and LoadRawData reset both CompOut and
 * Mapper, so calling either after PerformCalcs discards its results. SetCfgValues copies the
 * solved values into the compensation configuration, and CalcB89 writes a pass/fail log from the
 * B89 views. UpdateTransform separately refines a drive file's transform by an iterative weighted
 * least-squares fit against points corrected with the current Mapper. XmlSerialize and
 * XmlDeserialize persist CompOut, Mapper and InputMapper under one versioned element.
 */
using System;
using System.Collections.Generic;

using Ralronix.CLR.MathLibCS;
using Ralronix.CLR.Core;
using Ralronix.CLR.UI.ClrSoftware;

namespace Ralronix.CLR.UI.ClrCtrls
{
    /// <summary>Class holds the calculation input and output data for the Calibration calculations.</summary>
    class CalCalculationData : CalData
    {
        /// <summary>xml version number</summary>
        const int c_nVerNum = 1;

        /// <summary>
        /// Holds the point-pair indices chosen by the pair searches, the quick model value and the
        /// confidence. PerformCalcs runs each pair search only while both of that search's indices
        /// are zero, so indices left from an earlier run or read from XML are reused as they stand.
        /// </summary>
        public CompOut CompOut = new CompOut();
        /// <summary>
        /// Compensation parameters for the calculation: LoadParameters fills it, PerformCalcs
        /// passes it to every CalCalc step, and SetCfgValues and both import-file writers read
        /// their values from it.
        /// </summary>
        public TMapper Mapper = new TMapper();
        /// <summary>
        /// Copy of Mapper taken at the start of PerformCalcs, so the values as they stood before
        /// the calculation are kept and serialized beside the results.
        /// </summary>
        public TMapper InputMapper = new TMapper();

        private const double DANTH = 6.54E-6;
        /// <summary>
        /// Scale factor in QuickCalEvaluateAxAy's pair model; that model value is the only place it
        /// is read here.
        /// </summary>
        private const double DRTH = 25.4E-6;
        /// <summary>
        /// Multiplying degrees by this gives radians; QuickCalEvaluateAxAy uses it to build its 25
        /// and 115 degree azimuth window.
        /// </summary>
        private readonly double D2R = Math.PI / 180.0;

        /// <summary>Constructor</summary>
        /// <param name="dataParent">Parent measurement data structure</param>
        public CalCalculationData(CalibrationData dataParent)
            : base (dataParent)
        {
        }

        /// <summary>Resets the contents to their stock values</summary>
        public override void Reset()
        {
            // Only CompOut is replaced here; Mapper and InputMapper keep their values until
            // LoadParameters, LoadRawData or PerformCalcs changes them.
            base.Reset();

            CompOut = new CompOut();
        }

        /// <summary>Determines if all the input elements are ready for the calculations</summary>
        public bool ReadyForCalcs
        {
            get
            {
                // The five input sections of the parent are checked in this order, and the first
                // one that is not read-only ends the check with false.
                CalData[] caldata = { ParentData.Settings,
                                      ParentData.Linearization,
                                      ParentData.Environment,
                                      ParentData.Measurements,
                                      ParentData.EndingEnvironment };

                foreach (CalData calData in caldata)
                    if (!calData.IsReadOnly)
                        return false;

                // Reached only when all five sections are read-only.
                return true;
            }
        }

        /// <summary>Resets the mapper and the compensation output</summary>
        /// <param name="sr">Input file object</param>
        public override void LoadRawData(System.IO.StreamReader sr)
        {
            // The stream is not read; loading raw data only clears the mapper and the previous
            // pair choices, so the next PerformCalcs starts from reset values.
            Mapper.Reset();
            CompOut.Reset();
        }

        /// <summary>Loads the parameter(compensation) for comparison from a file</summary>
        /// <param name="sr">Input file object</param>
        public override void LoadParameters(System.IO.StreamReader sr)
        {
            // Both the pair choices and the parameters are cleared before reading, so nothing from
            // an earlier run or load survives this call.
            CompOut.Reset();
            Mapper.Reset();

            string line = "";
            Dictionary<string, double> dict = new Dictionary<string, double>();

            // Reads to the end of the stream; the stream is not closed here, so the caller keeps
            // ownership of it.
            while ((line = sr.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0) continue;

                // A line containing a tab splits into more than one part and is skipped entirely;
                // only tab-free lines are parsed, as key:value pairs.
                string[] keyvalue = line.Split('\t');
                if (keyvalue.Length == 1)
                {
                    // Exactly one colon is required: 'A1:0.0012' gives key 'a1' with 0.0012, while
                    // 'a:b:c' splits into three parts and is skipped, as is any value
                    // Double.TryParse rejects under the current culture.
                    keyvalue = line.Split(':');
                    double val;
                    // The key is lower-cased but not trimmed, so 'A1 : 2' stores the key 'a1 '
                    // with a trailing space; a repeated key makes Dictionary.Add throw
                    // ArgumentException, which ends the load before the mapper is filled.
                    if (keyvalue.Length == 2 && Double.TryParse(keyvalue[1], out val))
                        dict.Add(keyvalue[0].ToLower(), val);
                }
            }

            if (Mapper == null) Mapper = new TMapper();
            // Values reach the mapper only through this dictionary, and Loaded is set even when no
            // line parsed and the dictionary is empty.
            Mapper.FillFromRawDataDictionary(dict);
            Mapper.Loaded = true;
        }

        /// <summary>Sets the mapper temperature to the average temperature of the front site measurements</summary>
        /// <param name="listDfm">Measurements to average</param>
        public void FillMapperWithAverageTemperature(List<CalDriveFileMeasurement> listDfm)
        {
            // Only front-site measurements feed the statistic; other entries in the list are
            // ignored, and the mean replaces dTc outright rather than being blended with its old
            // value.
            AsiStat ts = new AsiStat();
            foreach (CalDriveFileMeasurement d in listDfm)
                if (d.FrontSite) ts.AddValue(d.Temperature);
            Mapper.dTc = ts.Mean;
        }

        /// <summary>Performs the calibration calculation</summary>
        /// <returns>Status from the computations</returns>
        public int PerformCalcs(bool sizeHarmonicsOnly)
        {
            // Returns 0 on success; a nonzero status comes from the last step that ran. Success
            // also stores the confidence and writes the parameter comparison file. Requires
            // InnerViews[0] to hold at least two drift-corrected entries and at least one inner
            // view to be in use.
            // Copy the raw input values into the InputMapper
            InputMapper.CopyFrom(Mapper);

            // Merge the CalMeasView and CalMeasViewOuter into a single list.
            List<CalDriveFileMeasurement> allListDfm = new List<CalDriveFileMeasurement>();
            // allListDfmOuter and allListDfmFront are filled from chunks of the outer view and
            // allListDfmBack from the FBB views; every entry in these lists is a new
            // CalDriveFileMeasurement built from a view's entry, so the flips below act on those
            // new objects.
            List<CalDriveFileMeasurement> allListDfmOuter = new List<CalDriveFileMeasurement>();
            List<CalDriveFileMeasurement> allListDfmFront = new List<CalDriveFileMeasurement>();
            List<CalDriveFileMeasurement> allListDfmBack = new List<CalDriveFileMeasurement>();

            // Check if azimuths are reversed at the 0 point after transform
            int nChckOff = (ParentData.Measurements.InnerViews[0].Targets.MeasurementsMinusDrift.Count-1)/2;
            CalDriveFileMeasurement d61 = ParentData.Measurements.InnerViews[0].Targets.MeasurementsMinusDrift[1];
            CalDriveFileMeasurement d62 = ParentData.Measurements.InnerViews[0].Targets.MeasurementsMinusDrift[1+nChckOff];
            double dChnkDiff = Math.Abs(d61.Az - d62.Az);
            // A gap above 1.0 between the two azimuths sets bRevAz; azimuths are in radians here,
            // since QuickCalEvaluateAxAy passes them straight to Math.Cos and compares their gap
            // with pi.
            bool bRevAz = (dChnkDiff > 1.0);

            CalDriveFileMeasurement dfmtemp;

            // Views marked as unused in the calibration calculation are left out, while every used
            // inner view contributes all of its drift-corrected entries to allListDfm.
            foreach (CalMeasView cmv in ParentData.Measurements.InnerViews)
                if( !cmv.UnusedViewInCalibrationCalculation )
                    foreach (CalDriveFileMeasurement d in cmv.Targets.MeasurementsMinusDrift)
                    {
                        dfmtemp = new CalDriveFileMeasurement(d);
                        if (bRevAz && !dfmtemp.FrontSite)
                        {
                            // Point is rebuilt from the flipped AER so the Cartesian and angular
                            // forms of the copy agree; front-site copies are never flipped.
                            dfmtemp.AER = dfmtemp.AER.Flip();
                            dfmtemp.Point = dfmtemp.AER.ToAsiPoint3D();
                        }
                        allListDfm.Add(dfmtemp);
                    }

            if (ParentData.Measurements.OuterView != null)
            {
                CalMeasViewOuter cmvNear = ParentData.Measurements.OuterView;

                List<CalDriveFileMeasurement> li = cmvNear.Targets.MeasurementsMinusDrift;
                // Entries before LockDownCount are skipped and a trailing partial chunk is
                // dropped: with LockDownCount 2 and 10 entries chunks start at 2 and 6, but with 9
                // entries only at 2, leaving entries 6 to 8 out.
                int lockDownCount = cmvNear.LockDownCount;

                // The points come in chunks of 4: the first two go to allListDfmOuter,
                // the last two to allListDfmFront.
                for (int i = lockDownCount; i < li.Count - 3; i += 4)
                {
                    // Positions 0 and 1 of each chunk go to the outer list and positions 2 and 3
                    // to the front list, each copy following the same flip rule as the inner
                    // views.
                    dfmtemp = new CalDriveFileMeasurement(li[i + 0]);
                    if (bRevAz && !dfmtemp.FrontSite)
                    {
                        dfmtemp.AER = dfmtemp.AER.Flip();
                        dfmtemp.Point = dfmtemp.AER.ToAsiPoint3D();
                    }
                    allListDfmOuter.Add(dfmtemp);

                    dfmtemp = new CalDriveFileMeasurement(li[i + 1]);
                    if (bRevAz && !dfmtemp.FrontSite)
                    {
                        dfmtemp.AER = dfmtemp.AER.Flip();
                        dfmtemp.Point = dfmtemp.AER.ToAsiPoint3D();
                    }
                    allListDfmOuter.Add(dfmtemp);

                    dfmtemp = new CalDriveFileMeasurement(li[i + 2]);
                    if (bRevAz && !dfmtemp.FrontSite)
                    {
                        dfmtemp.AER = dfmtemp.AER.Flip();
                        dfmtemp.Point = dfmtemp.AER.ToAsiPoint3D();
                    }
                    allListDfmFront.Add(dfmtemp);

                    dfmtemp = new CalDriveFileMeasurement(li[i + 3]);
                    if (bRevAz && !dfmtemp.FrontSite)
                    {
                        dfmtemp.AER = dfmtemp.AER.Flip();
                        dfmtemp.Point = dfmtemp.AER.ToAsiPoint3D();
                    }
                    allListDfmFront.Add(dfmtemp);
                }
            }

            // FBB views feed only allListDfmBack; the factory branch later divides that list's
            // size by the number of FBB views.
            foreach (CalMeasView cmv in ParentData.Measurements.FBBViews)
                if (!cmv.UnusedViewInCalibrationCalculation)
                    foreach (CalDriveFileMeasurement d in cmv.Targets.MeasurementsMinusDrift)
                    {
                        dfmtemp = new CalDriveFileMeasurement(d);
                        if (bRevAz && !dfmtemp.FrontSite)
                        {
                            dfmtemp.AER = dfmtemp.AER.Flip();
                            dfmtemp.Point = dfmtemp.AER.ToAsiPoint3D();
                        }
                        allListDfmBack.Add(dfmtemp);
                    }

            // One CalCalc instance serves every step of this run, from the x0y0 search through
            // ResidualPoints.
            CalCalc cc = new CalCalc();

            // A dTc below 10 or above 120 is replaced by a measured average, while values from 10
            // through 120 are kept; for example a loaded 20.5 stays and a reset 0 is replaced.
            if ((Mapper.dTc < 10.0) || (Mapper.dTc > 120.0))
            {
                List<CalDriveFileMeasurement> lDfmTC = new List<CalDriveFileMeasurement>();
                {
                    // Back-view entries are preferred; the inner-view list is used only when there
                    // are no FBB entries, and FillMapperWithAverageTemperature then keeps only
                    // front-site ones.
                    if (allListDfmBack.Count > 0)
                        foreach (CalDriveFileMeasurement dfm in allListDfmBack)
                            lDfmTC.Add(dfm);
                    else
                        foreach (CalDriveFileMeasurement dfm in allListDfm)
                            lDfmTC.Add(dfm);
                }
                FillMapperWithAverageTemperature(lDfmTC);
            }

            int nStatus = 0;
            int ii = 0;
            // Finds the first inner view in use; its drift-corrected entries drive the x0y0
            // search, the quick Ax/Ay search and both SelectPair_d2cm calls.
            while (ParentData.Measurements.InnerViews[ii].UnusedViewInCalibrationCalculation)
            {
                ii++;
            }

            // The x0y0 search runs only when CompOut holds no pair for it, so a CompOut carrying
            // indices from XML or an earlier run keeps that choice and nStatus stays 0.
            if (CompOut.m_n1_x0y0 == 0 && CompOut.m_n2_x0y0 == 0)
            {
                CalDriveFileMeasurement[] dfms = ParentData.Measurements.InnerViews[ii].Targets.MeasurementsMinusDrift.ToArray();
                // The count passed is half the entries rounded down plus one, so 9 entries give 5;
                // dfms and the array argument are two separate ToArray results from the same list.
                nStatus = cc.Evaluate_x0y0(ParentData.Measurements.InnerViews[ii].Targets.MeasurementsMinusDrift.ToArray(), (dfms.Length - 1) / 2 + 1, null, CompOut);
            }

            // These three collections are passed to ResidualPoints and then to ComputeConfidence;
            // they start empty on every call.
            AsiPoint3DCollection ptsRes = new AsiPoint3DCollection();
            AsiPoint3DCollection ptsFace = new AsiPoint3DCollection();
            AsiPoint3DCollection ptsRot = new AsiPoint3DCollection();

            double confidence;

            // A calibration type not listed here runs no step, and nStatus stays as the x0y0
            // search left it.
            switch (ParentData.Settings.CalibrationType)
            {
                case CalType.Quick:
                case CalType.DataCollection:
                    {
                        // Each step runs only while the status is still 0, so the first nonzero
                        // status is the one returned and later steps are skipped.
                        if (nStatus == 0) nStatus = QuickCalEvaluateAxAy(ParentData.Measurements.InnerViews[ii].Targets, false);
                        if (nStatus == 0) nStatus = cc.QuickCompInsertion(allListDfm.ToArray(), Mapper, CompOut);
                        // The quick path gives ResidualPoints null in place of the outer, front
                        // and back lists.
                        if (nStatus == 0) cc.ResidualPoints(allListDfm, null, null, null, Mapper, ptsRes, ptsFace, ptsRot);

                        break;
                    }

                // Normal Calibration
                case CalType.Angle:
                    {
                        // The d2 pair is searched in the outer list and the cm pair in the front
                        // list, each against the chosen inner view's entries; the two calls differ
                        // only in that list and the final flag.
                        if ((nStatus == 0) && (CompOut.m_n1_d2 == 0) && (CompOut.m_n2_d2 == 0))
                            nStatus = cc.SelectPair_d2cm(allListDfmOuter.ToArray(), ParentData.Measurements.InnerViews[ii].Targets.MeasurementsMinusDrift.ToArray(), CompOut, false);
                        if ((nStatus == 0) && (CompOut.m_n1_cm == 0) && (CompOut.m_n2_cm == 0))
                            nStatus = cc.SelectPair_d2cm(allListDfmFront.ToArray(), ParentData.Measurements.InnerViews[ii].Targets.MeasurementsMinusDrift.ToArray(), CompOut, true);

                        // FullFullComp runs whatever the earlier status was, and its status
                        // replaces nStatus.
                        nStatus = cc.FullFullComp(
                            allListDfm.ToArray(),
                            allListDfmOuter.ToArray(),
                            allListDfmFront.ToArray(),
                            allListDfmBack.ToArray(),
                            0, Mapper, CompOut,
                            2, sizeHarmonicsOnly);

                        if (nStatus == 0) cc.ResidualPoints(allListDfm, allListDfmOuter, allListDfmFront, allListDfmBack, Mapper, ptsRes, ptsFace, ptsRot);
                        break;
                    }

                // Factory Calibration
                case CalType.FactoryAngle:
                    {
                        // Same pair searches as the Angle case, and as there, FullFullComp below
                        // runs next whatever status the searches left.
                        if ((nStatus == 0) && (CompOut.m_n1_d2 == 0) && (CompOut.m_n2_d2 == 0))
                            nStatus = cc.SelectPair_d2cm(allListDfmOuter.ToArray(), ParentData.Measurements.InnerViews[ii].Targets.MeasurementsMinusDrift.ToArray(), CompOut, false);
                        if ((nStatus == 0) && (CompOut.m_n1_cm == 0) && (CompOut.m_n2_cm == 0))
                            nStatus = cc.SelectPair_d2cm(allListDfmFront.ToArray(), ParentData.Measurements.InnerViews[ii].Targets.MeasurementsMinusDrift.ToArray(), CompOut, true);

                        // The fifth argument is back entries per FBB view, halved with integer
                        // division: 24 entries over 3 views give 24 / 3 / 2 = 4. FBBViews must not
                        // be empty here or the division throws DivideByZeroException; the last
                        // numeric argument is 1 here and 2 for Angle.
                        nStatus = cc.FullFullComp(
                            allListDfm.ToArray(),
                            allListDfmOuter.ToArray(),
                            allListDfmFront.ToArray(),
                            allListDfmBack.ToArray(),
                            allListDfmBack.Count / ParentData.Measurements.FBBViews.Count / 2, Mapper, CompOut,
                            1, sizeHarmonicsOnly);

                        if (nStatus == 0) cc.ResidualPoints(allListDfm, allListDfmOuter, allListDfmFront, allListDfmBack, Mapper, ptsRes, ptsFace, ptsRot);
                        break;
                    }
            }

            if (nStatus == 0)
            {
                confidence = CalibrationSolver.ComputeConfidence(ptsRes, ptsFace, ptsRot);
                // Convert.ToInt32 rounds to the nearest integer with ties to even, so a confidence
                // of 87.5 is stored as 88 and 86.5 as 86.
                CompOut.m_nConf = Convert.ToInt32(confidence);

                // The comparison file follows the calibration type, quick types getting the short
                // list and angle types the full one; the writers' return values are discarded, so
                // an empty ParametersFile writes nothing and the status is unaffected.
                switch (ParentData.Settings.CalibrationType)
                {
                    case CalType.Quick:
                    case CalType.DataCollection:
                        CreateImportFileQuick(ParentData.Settings.ParametersFile);

                        break;
                    case CalType.Angle:
                    case CalType.FactoryAngle:
                        CreateImportFileFull(ParentData.Settings.ParametersFile);
                        break;
                }
            }

            // nStatus is the value from the last step that ran, or 0 when every step succeeded and
            // the file was attempted.
            return nStatus;
        }

        /// <summary>Calculates the B89 results after a successful calibration calculation and writes to file.</summary>
        public void CalcB89()
        {
            try
            {
                // The log is overwritten, not appended. Any exception, whether from opening the
                // file or from a view with too few measurements, is caught and discarded, and the
                // caller gets no report.
                System.IO.StreamWriter sw = new System.IO.StreamWriter(ParentData.Settings.B89LogFile, false);

                // Determine the evaluation points for distance error tests
                List<CalDriveFileMeasurement> cdfTest = new List<CalDriveFileMeasurement>();

                // The reference length is converted to user units and formatted by the shared
                // DisplayFormat instance before it is written as the first line.
                double reflen = ParentData.Settings.B89ReferenceLength;
                DisplayFormat df = DisplayFormat.TheInstance;
                sw.WriteLine("Reference Length {0}", df.FormatLinearToString(df.LinearUnitsToUserUnits(reflen)));

                double maxpcterr, pcterr;
                int i;

                // Find only B89 tests
                foreach (CalMeasView cmv in ParentData.Measurements.InnerViews)
                {
                    // Views whose B89Test is neither of these two types write nothing to the log.
                    switch (cmv.B89Test)
                    {
                        case CalMeasView.B89TestType.B89Distance:
                            maxpcterr = 0.0;
                            // Only odd-indexed measurements 1, 3, 5 and so on are scored; each
                            // ratio is signed error over MPE, and the one with the largest
                            // magnitude is kept together with its sign.
                            for (i = 1; i < cmv.Targets.Measurements.Count; i += 2)
                            {
                                pcterr = cmv.Targets.Measurements[i].B89SignedError / cmv.Targets.Measurements[i].B89MPE;
                                if (Math.Abs(pcterr) > Math.Abs(maxpcterr))
                                    maxpcterr = pcterr;
                            }
                            // Spaces in the view name become dots so each line is three
                            // space-separated tokens. Example: ratios 0.8 and -1.2 keep -1.2 and
                            // write '-120 Fail', while a ratio of exactly 1.0 writes '100 Pass'.
                            sw.WriteLine("{0} {1:F0} {2}", cmv.Name.Replace(' ', '.'),
                                100.0 * maxpcterr,
                                (Math.Abs(maxpcterr) <= 1.0) ? "Pass" : "Fail");
                            break;

                        case CalMeasView.B89TestType.B89TwoFace:
                            // The two-face measurements are scored in groups of six, and positions
                            // 1, 2 and 3 of each group form three separate series: indices 1, 7,
                            // 13; 2, 8, 14; and 3, 9, 15.
                            sw.WriteLine("TwoFaceTest");

                            maxpcterr = 0.0;
                            for (i = 1; i < cmv.Targets.Measurements.Count; i += 6)
                            {
                                pcterr = cmv.Targets.Measurements[i].B89SignedError / cmv.Targets.Measurements[i].B89MPE;
                                if (Math.Abs(pcterr) > Math.Abs(maxpcterr))
                                    maxpcterr = pcterr;
                            }
                            // Each series is labelled with the view name and the target name at
                            // index 1, 2 or 3, both with spaces turned into dots, so the view
                            // needs at least four measurements.
                            sw.WriteLine("{0} {1:F0} {2}", 
                                cmv.Name.Replace(' ', '.')+"."+cmv.Targets.Measurements[1].TargetName.Replace(' ', '.'),
                                100.0 * maxpcterr,
                                (Math.Abs(maxpcterr) <= 1.0) ? "Pass" : "Fail");

                            // Second series, indices 2, 8, 14 and onwards, with the same
                            // largest-magnitude rule.
                            maxpcterr = 0.0;
                            for (i = 2; i < cmv.Targets.Measurements.Count; i += 6)
                            {
                                pcterr = cmv.Targets.Measurements[i].B89SignedError / cmv.Targets.Measurements[i].B89MPE;
                                if (Math.Abs(pcterr) > Math.Abs(maxpcterr))
                                    maxpcterr = pcterr;
                            }
                            sw.WriteLine("{0} {1:F0} {2}",
                                cmv.Name.Replace(' ', '.') + "." + cmv.Targets.Measurements[2].TargetName.Replace(' ', '.'),
                                100.0 * maxpcterr,
                                (Math.Abs(maxpcterr) <= 1.0) ? "Pass" : "Fail");

                            // Third series, indices 3, 9, 15 and onwards.
                            maxpcterr = 0.0;
                            for (i = 3; i < cmv.Targets.Measurements.Count; i += 6)
                            {
                                pcterr = cmv.Targets.Measurements[i].B89SignedError / cmv.Targets.Measurements[i].B89MPE;
                                if (Math.Abs(pcterr) > Math.Abs(maxpcterr))
                                    maxpcterr = pcterr;
                            }
                            sw.WriteLine("{0} {1:F0} {2}",
                                cmv.Name.Replace(' ', '.') + "." + cmv.Targets.Measurements[3].TargetName.Replace(' ', '.'),
                                100.0 * maxpcterr,
                                (Math.Abs(maxpcterr) <= 1.0) ? "Pass" : "Fail");
                            break;
                    }
                }

                // Closing flushes the lines written so far; it is reached only when every view was
                // processed without an exception.
                sw.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Sets the Config file with the new values if available.</summary>
        public void SetCfgValues()
        {
            // Copies the solved Mapper values into the compensation configuration held by the
            // measurements. Both import-file writers compare Mapper against this same object, so
            // once this has run their difference columns compare the Mapper with itself.
            CfgCompensation cfg = ParentData.Measurements.CompensationCfg;

            // Quick and data-collection calibrations copy only A1, A2, A3, Ax, Ay, D1 and El_ElS;
            // every other configuration value is left as it was.
            if (ParentData.Settings.CalibrationType == CalType.Quick || ParentData.Settings.CalibrationType == CalType.DataCollection)
            {
                cfg.A1 = Mapper.dA1;
                cfg.A2 = Mapper.dA2;
                cfg.A3 = Mapper.dA3;
                cfg.Ax = Mapper.dAx;
                cfg.Ay = Mapper.dAy;
                cfg.D1 = Mapper.dD1;
                cfg.El_ElS = Mapper.dEl_ElS;
            }
            else
            {
                // Every other calibration type copies the full harmonic sets, the _s terms, X0 and
                // Y0, the plus and minus terms, and Tc.
                cfg.A1 = Mapper.dA1;
                cfg.A1_s = Mapper.dA1_s;
                cfg.A1_A1 = Mapper.dA1_a1;
                cfg.A1_B1 = Mapper.dA1_b1;
                cfg.A1_A2 = Mapper.dA1_a2;
                cfg.A1_B2 = Mapper.dA1_b2;
                cfg.A1_A3 = Mapper.dA1_a3;
                cfg.A1_B3 = Mapper.dA1_b3;
                cfg.A1_A4 = Mapper.dA1_a4;
                cfg.A1_B4 = Mapper.dA1_b4;
                cfg.A1_A5 = Mapper.dA1_a5;
                cfg.A1_B5 = Mapper.dA1_b5;
                cfg.A1_A6 = Mapper.dA1_a6;
                cfg.A1_B6 = Mapper.dA1_b6;
                cfg.A1_A7 = Mapper.dA1_a7;
                cfg.A1_B7 = Mapper.dA1_b7;
                cfg.A1_A8 = Mapper.dA1_a8;
                cfg.A1_B8 = Mapper.dA1_b8;
                cfg.A1_A9 = Mapper.dA1_a9;
                cfg.A1_B9 = Mapper.dA1_b9;

                cfg.A2 = Mapper.dA2;
                cfg.A2_s = Mapper.dA2_s;
                cfg.A2_A3 = Mapper.dA2_a3;
                cfg.A2_B3 = Mapper.dA2_b3;
                cfg.A2_A5 = Mapper.dA2_a5;
                cfg.A2_B5 = Mapper.dA2_b5;
                cfg.A2_A7 = Mapper.dA2_a7;
                cfg.A2_B7 = Mapper.dA2_b7;
                cfg.A2_A9 = Mapper.dA2_a9;
                cfg.A2_B9 = Mapper.dA2_b9;

                cfg.A3 = Mapper.dA3;
                cfg.A3_s = Mapper.dA3_s;
                cfg.A3_A1 = Mapper.dA3_a1;
                cfg.A3_B1 = Mapper.dA3_b1;
                cfg.A3_A2 = Mapper.dA3_a2;
                cfg.A3_B2 = Mapper.dA3_b2;
                cfg.A3_A2_s = Mapper.dA3_a2_s;
                cfg.A3_B2_s = Mapper.dA3_b2_s;
                cfg.A3_A3 = Mapper.dA3_a3;
                cfg.A3_B3 = Mapper.dA3_b3;
                cfg.A3_A4 = Mapper.dA3_a4;
                cfg.A3_B4 = Mapper.dA3_b4;
                cfg.A3_A5 = Mapper.dA3_a5;
                cfg.A3_B5 = Mapper.dA3_b5;
                cfg.A3_A6 = Mapper.dA3_a6;
                cfg.A3_B6 = Mapper.dA3_b6;
                cfg.A3_A7 = Mapper.dA3_a7;
                cfg.A3_B7 = Mapper.dA3_b7;
                cfg.A3_A8 = Mapper.dA3_a8;
                cfg.A3_B8 = Mapper.dA3_b8;
                cfg.A3_A9 = Mapper.dA3_a9;
                cfg.A3_B9 = Mapper.dA3_b9;

                cfg.Ax = Mapper.dAx;
                cfg.Ay = Mapper.dAy;
                cfg.Ax_s = Mapper.dAx_s;
                cfg.Ay_s = Mapper.dAy_s;

                cfg.D1 = Mapper.dD1;
                cfg.D2 = Mapper.dD2;
                cfg.D2_s = Mapper.dD2_s;
                cfg.D2_A1 = Mapper.dD2_a1;
                cfg.D2_B1 = Mapper.dD2_b1;

                cfg.X0 = Mapper.dX0;
                cfg.Y0 = Mapper.dY0;

                cfg.Az_AzC = Mapper.dAz_AzC;
                cfg.Az_AzS = Mapper.dAz_AzS;
                cfg.Az_AzC_s = Mapper.dAz_AzC_s;
                cfg.Az_AzS_s = Mapper.dAz_AzS_s;
                cfg.Az_2AzC = Mapper.dAz_2AzC;
                cfg.Az_2AzS = Mapper.dAz_2AzS;
                cfg.Az_3AzC = Mapper.dAz_3AzC;
                cfg.Az_3AzS = Mapper.dAz_3AzS;
                cfg.Az_4AzC = Mapper.dAz_4AzC;
                cfg.Az_4AzS = Mapper.dAz_4AzS;
                cfg.Az_5AzC = Mapper.dAz_5AzC;
                cfg.Az_5AzS = Mapper.dAz_5AzS;
                cfg.Az_6AzC = Mapper.dAz_6AzC;
                cfg.Az_6AzS = Mapper.dAz_6AzS;
                cfg.Az_7AzC = Mapper.dAz_7AzC;
                cfg.Az_7AzS = Mapper.dAz_7AzS;
                cfg.Az_8AzC = Mapper.dAz_8AzC;
                cfg.Az_8AzS = Mapper.dAz_8AzS;
                cfg.Az_9AzC = Mapper.dAz_9AzC;
                cfg.Az_9AzS = Mapper.dAz_9AzS;

                cfg.El_2AzC = Mapper.dEl_2AzC;
                cfg.El_2AzS = Mapper.dEl_2AzS;
                cfg.El_2AzC_s = Mapper.dEl_2AzC_s;
                cfg.El_2AzS_s = Mapper.dEl_2AzS_s;
                cfg.El_4AzC = Mapper.dEl_4AzC;
                cfg.El_4AzS = Mapper.dEl_4AzS;
                cfg.El_6AzC = Mapper.dEl_6AzC;
                cfg.El_6AzS = Mapper.dEl_6AzS;
                cfg.El_8AzC = Mapper.dEl_8AzC;
                cfg.El_8AzS = Mapper.dEl_8AzS;
                cfg.El_ElS = Mapper.dEl_ElS;
                cfg.El_ElC = Mapper.dEl_ElC;
                cfg.El_ElS_s = Mapper.dEl_ElS_s;
                cfg.El_ElC_s = Mapper.dEl_ElC_s;

                cfg.A_Plus = Mapper.dA_plus;
                cfg.B_Plus = Mapper.dB_plus;
                cfg.D_Plus = Mapper.dD_plus;
                cfg.A_Minus = Mapper.dA_minus;
                cfg.B_Minus = Mapper.dB_minus;
                cfg.C_Minus = Mapper.dC_minus;
                cfg.D_Minus = Mapper.dD_minus;

                cfg.Tc = Mapper.dTc;
            }
        }

        /// <summary>Create an import file on quick calibrations.</summary>
        /// <param name="path">File Path for the import file to be generated</param>
        /// <returns>false if no path was given, true otherwise</returns>
        private bool CreateImportFileQuick(string path)
        {
            // A null or empty path returns false without writing. Otherwise the result is true
            // even when writing fails, because any exception is caught and discarded.
            if (path == null || path.Length == 0)
                return false;

            try
            {
                // Open the file for writing
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(path))
                {
                    CfgCompensation cfg = ParentData.Measurements.CompensationCfg;

                    // The first line is a fixed header line; ten rows follow, one per parameter.
                    sw.WriteLine("Name,Value,Difference");
                    // Each row holds the name, the Mapper value and its absolute difference from
                    // the configuration value, both numbers in round-trip R format under the
                    // current culture. Example: cfg.A1 0.0012 and dA1 0.0010 give a third column
                    // of about 0.0002.
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "a1", Mapper.dA1, Math.Abs(cfg.A1 - Mapper.dA1)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "a2", Mapper.dA2, Math.Abs(cfg.A2 - Mapper.dA2)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "a3", Mapper.dA3, Math.Abs(cfg.A3 - Mapper.dA3)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "ax", Mapper.dAx, Math.Abs(cfg.Ax - Mapper.dAx)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "ay", Mapper.dAy, Math.Abs(cfg.Ay - Mapper.dAy)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "x0", Mapper.dX0, Math.Abs(cfg.X0 - Mapper.dX0)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "y0", Mapper.dY0, Math.Abs(cfg.Y0 - Mapper.dY0)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "d1", Mapper.dD1, Math.Abs(cfg.D1 - Mapper.dD1)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "d2", Mapper.dD2, Math.Abs(cfg.D2 - Mapper.dD2)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "El_ElS", Mapper.dEl_ElS, Math.Abs(cfg.El_ElS - Mapper.dEl_ElS)));

                    sw.Close();
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>Create an import file on factory and full calibrations.</summary>
        /// <param name="path">File Path for the import file to be generated</param>
        /// <returns>false if no path was given, true otherwise</returns>
        public bool CreateImportFileFull(string path)
        {
            // Same path and exception rules as the quick writer; this one is public, so it can
            // also be called outside PerformCalcs.
            if (path == null || path.Length == 0)
                return false;

            try
            {
                // Open the file for writing
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(path))
                {
                    // The same header line is written before any configuration value is read.
                    sw.WriteLine("Name,Value,Difference");

                    CfgCompensation cfg = ParentData.Measurements.CompensationCfg;

                    // Rows follow a fixed order: A1 terms, A2 terms, A3 terms, Ax and Ay, D terms,
                    // X0 and Y0, Az harmonics, El harmonics, plus and minus terms, Tc, then the _s
                    // terms. Names carry a 'd' prefix, unlike the quick file.
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1", Mapper.dA1, Math.Abs(cfg.A1 - Mapper.dA1)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_a1", Mapper.dA1_a1, Math.Abs(cfg.A1_A1 - Mapper.dA1_a1)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_b1", Mapper.dA1_b1, Math.Abs(cfg.A1_B1 - Mapper.dA1_b1)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_a2", Mapper.dA1_a2, Math.Abs(cfg.A1_A2 - Mapper.dA1_a2)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_b2", Mapper.dA1_b2, Math.Abs(cfg.A1_B2 - Mapper.dA1_b2)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_a3", Mapper.dA1_a3, Math.Abs(cfg.A1_A3 - Mapper.dA1_a3)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_b3", Mapper.dA1_b3, Math.Abs(cfg.A1_B3 - Mapper.dA1_b3)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_a4", Mapper.dA1_a4, Math.Abs(cfg.A1_A4 - Mapper.dA1_a4)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_b4", Mapper.dA1_b4, Math.Abs(cfg.A1_B4 - Mapper.dA1_b4)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_a5", Mapper.dA1_a5, Math.Abs(cfg.A1_A5 - Mapper.dA1_a5)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_b5", Mapper.dA1_b5, Math.Abs(cfg.A1_B5 - Mapper.dA1_b5)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_a6", Mapper.dA1_a6, Math.Abs(cfg.A1_A6 - Mapper.dA1_a6)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_b6", Mapper.dA1_b6, Math.Abs(cfg.A1_B6 - Mapper.dA1_b6)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_a7", Mapper.dA1_a7, Math.Abs(cfg.A1_A7 - Mapper.dA1_a7)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_b7", Mapper.dA1_b7, Math.Abs(cfg.A1_B7 - Mapper.dA1_b7)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_a8", Mapper.dA1_a8, Math.Abs(cfg.A1_A8 - Mapper.dA1_a8)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_b8", Mapper.dA1_b8, Math.Abs(cfg.A1_B8 - Mapper.dA1_b8)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_a9", Mapper.dA1_a9, Math.Abs(cfg.A1_A9 - Mapper.dA1_a9)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_b9", Mapper.dA1_b9, Math.Abs(cfg.A1_B9 - Mapper.dA1_b9)));

                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA2", Mapper.dA2, Math.Abs(cfg.A2 - Mapper.dA2)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA2_a3", Mapper.dA2_a3, Math.Abs(cfg.A2_A3 - Mapper.dA2_a3)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA2_b3", Mapper.dA2_b3, Math.Abs(cfg.A2_B3 - Mapper.dA2_b3)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA2_a5", Mapper.dA2_a5, Math.Abs(cfg.A2_A5 - Mapper.dA2_a5)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA2_b5", Mapper.dA2_b5, Math.Abs(cfg.A2_B5 - Mapper.dA2_b5)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA2_a7", Mapper.dA2_a7, Math.Abs(cfg.A2_A7 - Mapper.dA2_a7)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA2_b7", Mapper.dA2_b7, Math.Abs(cfg.A2_B7 - Mapper.dA2_b7)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA2_a9", Mapper.dA2_a9, Math.Abs(cfg.A2_A9 - Mapper.dA2_a9)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA2_b9", Mapper.dA2_b9, Math.Abs(cfg.A2_B9 - Mapper.dA2_b9)));

                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3", Mapper.dA3, Math.Abs(cfg.A3 - Mapper.dA3)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_a1", Mapper.dA3_a1, Math.Abs(cfg.A3_A1 - Mapper.dA3_a1)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_b1", Mapper.dA3_b1, Math.Abs(cfg.A3_B1 - Mapper.dA3_b1)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_a2", Mapper.dA3_a2, Math.Abs(cfg.A3_A2 - Mapper.dA3_a2)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_b2", Mapper.dA3_b2, Math.Abs(cfg.A3_B2 - Mapper.dA3_b2)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_a3", Mapper.dA3_a3, Math.Abs(cfg.A3_A3 - Mapper.dA3_a3)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_b3", Mapper.dA3_b3, Math.Abs(cfg.A3_B3 - Mapper.dA3_b3)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_a4", Mapper.dA3_a4, Math.Abs(cfg.A3_A4 - Mapper.dA3_a4)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_b4", Mapper.dA3_b4, Math.Abs(cfg.A3_B4 - Mapper.dA3_b4)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_a5", Mapper.dA3_a5, Math.Abs(cfg.A3_A5 - Mapper.dA3_a5)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_b5", Mapper.dA3_b5, Math.Abs(cfg.A3_B5 - Mapper.dA3_b5)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_a6", Mapper.dA3_a6, Math.Abs(cfg.A3_A6 - Mapper.dA3_a6)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_b6", Mapper.dA3_b6, Math.Abs(cfg.A3_B6 - Mapper.dA3_b6)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_a7", Mapper.dA3_a7, Math.Abs(cfg.A3_A7 - Mapper.dA3_a7)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_b7", Mapper.dA3_b7, Math.Abs(cfg.A3_B7 - Mapper.dA3_b7)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_a8", Mapper.dA3_a8, Math.Abs(cfg.A3_A8 - Mapper.dA3_a8)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_b8", Mapper.dA3_b8, Math.Abs(cfg.A3_B8 - Mapper.dA3_b8)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_a9", Mapper.dA3_a9, Math.Abs(cfg.A3_A9 - Mapper.dA3_a9)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_b9", Mapper.dA3_b9, Math.Abs(cfg.A3_B9 - Mapper.dA3_b9)));

                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAx", Mapper.dAx, Math.Abs(cfg.Ax - Mapper.dAx)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAy", Mapper.dAy, Math.Abs(cfg.Ay - Mapper.dAy)));

                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dD1", Mapper.dD1, Math.Abs(cfg.D1 - Mapper.dD1)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dD2", Mapper.dD2, Math.Abs(cfg.D2 - Mapper.dD2)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dD2_a1", Mapper.dD2_a1, Math.Abs(cfg.D2_A1 - Mapper.dD2_a1)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dD2_b1", Mapper.dD2_b1, Math.Abs(cfg.D2_B1 - Mapper.dD2_b1)));

                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dX0", Mapper.dX0, Math.Abs(cfg.X0 - Mapper.dX0)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dY0", Mapper.dY0, Math.Abs(cfg.Y0 - Mapper.dY0)));

                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_AzC", Mapper.dAz_AzC, Math.Abs(cfg.Az_AzC - Mapper.dAz_AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_AzS", Mapper.dAz_AzS, Math.Abs(cfg.Az_AzS - Mapper.dAz_AzS)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_2AzC", Mapper.dAz_2AzC, Math.Abs(cfg.Az_2AzC - Mapper.dAz_2AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_2AzS", Mapper.dAz_2AzS, Math.Abs(cfg.Az_2AzS - Mapper.dAz_2AzS)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_3AzC", Mapper.dAz_3AzC, Math.Abs(cfg.Az_3AzC - Mapper.dAz_3AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_3AzS", Mapper.dAz_3AzS, Math.Abs(cfg.Az_3AzS - Mapper.dAz_3AzS)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_4AzC", Mapper.dAz_4AzC, Math.Abs(cfg.Az_4AzC - Mapper.dAz_4AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_4AzS", Mapper.dAz_4AzS, Math.Abs(cfg.Az_4AzS - Mapper.dAz_4AzS)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_5AzC", Mapper.dAz_5AzC, Math.Abs(cfg.Az_5AzC - Mapper.dAz_5AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_5AzS", Mapper.dAz_5AzS, Math.Abs(cfg.Az_5AzS - Mapper.dAz_5AzS)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_6AzC", Mapper.dAz_6AzC, Math.Abs(cfg.Az_6AzC - Mapper.dAz_6AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_6AzS", Mapper.dAz_6AzS, Math.Abs(cfg.Az_6AzS - Mapper.dAz_6AzS)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_7AzC", Mapper.dAz_7AzC, Math.Abs(cfg.Az_7AzC - Mapper.dAz_7AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_7AzS", Mapper.dAz_7AzS, Math.Abs(cfg.Az_7AzS - Mapper.dAz_7AzS)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_8AzC", Mapper.dAz_8AzC, Math.Abs(cfg.Az_8AzC - Mapper.dAz_8AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_8AzS", Mapper.dAz_8AzS, Math.Abs(cfg.Az_8AzS - Mapper.dAz_8AzS)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_9AzC", Mapper.dAz_9AzC, Math.Abs(cfg.Az_9AzC - Mapper.dAz_9AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_9AzS", Mapper.dAz_9AzS, Math.Abs(cfg.Az_9AzS - Mapper.dAz_9AzS)));

                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_2AzC", Mapper.dEl_2AzC, Math.Abs(cfg.El_2AzC - Mapper.dEl_2AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_2AzS", Mapper.dEl_2AzS, Math.Abs(cfg.El_2AzS - Mapper.dEl_2AzS)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_4AzC", Mapper.dEl_4AzC, Math.Abs(cfg.El_4AzC - Mapper.dEl_4AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_4AzS", Mapper.dEl_4AzS, Math.Abs(cfg.El_4AzS - Mapper.dEl_4AzS)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_6AzC", Mapper.dEl_6AzC, Math.Abs(cfg.El_6AzC - Mapper.dEl_6AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_6AzS", Mapper.dEl_6AzS, Math.Abs(cfg.El_6AzS - Mapper.dEl_6AzS)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_8AzC", Mapper.dEl_8AzC, Math.Abs(cfg.El_8AzC - Mapper.dEl_8AzC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_8AzS", Mapper.dEl_8AzS, Math.Abs(cfg.El_8AzS - Mapper.dEl_8AzS)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_ElS", Mapper.dEl_ElS, Math.Abs(cfg.El_ElS - Mapper.dEl_ElS)));

                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dB_plus", Mapper.dB_plus, Math.Abs(cfg.B_Plus - Mapper.dB_plus)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA_plus", Mapper.dA_plus, Math.Abs(cfg.A_Plus - Mapper.dA_plus)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dD_Plus", Mapper.dD_plus, Math.Abs(cfg.D_Plus - Mapper.dD_plus)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dB_Minus", Mapper.dB_minus, Math.Abs(cfg.B_Minus - Mapper.dB_minus)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA_Minus", Mapper.dA_minus, Math.Abs(cfg.A_Minus - Mapper.dA_minus)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dC_Minus", Mapper.dC_minus, Math.Abs(cfg.C_Minus - Mapper.dC_minus)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dD_Minus", Mapper.dD_minus, Math.Abs(cfg.D_Minus - Mapper.dD_minus)));

                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dTc", Mapper.dTc, Math.Abs(cfg.Tc - Mapper.dTc)));

                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAy_s", Mapper.dAy_s, Math.Abs(cfg.Ay_s - Mapper.dAy_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAx_s", Mapper.dAx_s, Math.Abs(cfg.Ax_s - Mapper.dAx_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dD2_s", Mapper.dD2_s, Math.Abs(cfg.D2_s - Mapper.dD2_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_AzC_s", Mapper.dAz_AzC_s, Math.Abs(cfg.Az_AzC_s - Mapper.dAz_AzC_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dAz_AzS_s", Mapper.dAz_AzS_s, Math.Abs(cfg.Az_AzS_s - Mapper.dAz_AzS_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_ElC_s", Mapper.dEl_ElC_s, Math.Abs(cfg.El_ElC_s - Mapper.dEl_ElC_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_ElS_s", Mapper.dEl_ElS_s, Math.Abs(cfg.El_ElS_s - Mapper.dEl_ElS_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_ElC", Mapper.dEl_ElC, Math.Abs(cfg.El_ElC - Mapper.dEl_ElC)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_b2_s", Mapper.dA3_b2_s, Math.Abs(cfg.A3_B2_s - Mapper.dA3_b2_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_a2_s", Mapper.dA3_a2_s, Math.Abs(cfg.A3_A2_s - Mapper.dA3_a2_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_2AzC_s", Mapper.dEl_2AzC_s, Math.Abs(cfg.El_2AzC_s - Mapper.dEl_2AzC_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dEl_2AzS_s", Mapper.dEl_2AzS_s, Math.Abs(cfg.El_2AzS_s - Mapper.dEl_2AzS_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA3_s", Mapper.dA3_s, Math.Abs(cfg.A3_s - Mapper.dA3_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA2_s", Mapper.dA2_s, Math.Abs(cfg.A2_s - Mapper.dA2_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_b2_s", Mapper.dA1_b2_s, Math.Abs(cfg.A1_B2_s - Mapper.dA1_b2_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_a2_s", Mapper.dA1_a2_s, Math.Abs(cfg.A1_A2_s - Mapper.dA1_a2_s)));
                    sw.WriteLine(string.Format("{0} {1:R} {2:R}", "dA1_s", Mapper.dA1_s, Math.Abs(cfg.A1_s - Mapper.dA1_s)));

                    sw.Close();
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>Updates the transform in the CalDriveFile</summary>
        /// <param name="df">Input drive file with measurement results</param>
        /// <param name="nCurMeas">The number of current measurements</param>
        /// <returns>Status</returns>
        public int UpdateTransform(CalDriveFile df, int nCurMeas)
        {
            // Steps are taken from originalTransform's angles and origin, and each accepted step
            // is written back into it with SetTransform, so the next pass linearizes around the
            // updated values.
            AsiABGTransformationMatrix originalTransform = df.Transform;

            int i, k, m, n;
            // Measurements 0 through nCurMeas are used, so nCurMeas 4 gives nCount 5.
            int nCount = nCurMeas + 1;
            int iter = 0;
            int retVal = 0;
            // Returns 0 on convergence, 1 when a step would raise the weighted RMS, 2 after 30
            // passes, and 3 when fewer than three slots exist.
            int maxIter = 30;
            int nAxisPoint = -1;
            int nOriginPt = 0;
            int nBoundBoxPt = -1;
            int nExtraPt;

            double[,] cMat = new double[6, 6];
            double[] vec = new double[6];
            double[] delta = new double[6];
            // dA and dO start far above the epsilons so the loop body runs at least once.
            double dA = 10000, dO = 10000;
            double delAzEpsilon = 0.000001;
            double delWEpsilon = 0.000001;
            double RMS1;
            double RMS2;

            double Distance = 1000;
            double distnew;

            double SenCosX = 0, SenCosY = 0, SenCosZ = 0;
            double OrthCrossX = 0, OrthCrossY = 0, OrthCrossZ = 0;
            double xorth, yorth, zorth;
            double coslen;
            double cosa = 0.0, cosb = 0.0, cosg = 0.0;
            double cos_alpha, cos_beta, cos_gamma;
            double sin_alpha, sin_beta, sin_gamma;
            AsiABGTransformationMatrix newTransform = new AsiABGTransformationMatrix();


            // Only the first bounding-box target among the used measurements counts: it becomes
            // the axis point, the slot after it is reserved for a synthesized point, and n grows
            // by one.
            n = nCount;
            for (i = 0; i < nCount; ++i)
                if (df.Measurements[i].TargetType == TargetType.BoundingBox)
                {
                    nAxisPoint = i;
                    nOriginPt = i + 1;
                    n++;
                    break;
                }
            // Example: nCurMeas 1 with no bounding box gives n 2 and returns 3, while with a
            // bounding box n is 3 and the fit proceeds.
            if (n < 3) return 3;

            double[] dSenZMeas = new double[n];
            double[] dSenAMeas = new double[n];
            double[] dSenBMeas = new double[n];

            double[] dXdAlpha = new double[n];
            double[] dXdBeta = new double[n];
            double[] dXdGamma = new double[n];

            double[] dYdAlpha = new double[n];
            double[] dYdBeta = new double[n];
            double[] dYdGamma = new double[n];

            double[] dZdAlpha = new double[n];
            double[] dZdBeta = new double[n];
            double[] dZdGamma = new double[n];

            AsiPoint3D[] pNomBeforeTr = new AsiPoint3D[n];
            AsiPoint3D[] pHomBeforeTr = new AsiPoint3D[n];
            AsiPoint3D[] pNomAfterTr = new AsiPoint3D[n];

            // All weights start at 1; the checks below may later zero the synthesized slot and
            // then the axis point.
            double[] dWeight = new double[n];
            for (i = 0; i < n; ++i) dWeight[i] = 1.0;

            double dNrWeights;

            // 1 when a point is synthesized, otherwise 0.
            nExtraPt = n - nCount;

            // Slots up to and including the axis point are filled from their own
            // measurements.
            for (i = 0; i < nOriginPt; ++i)
            {
                // Measured points are corrected with the current Mapper and each measurement's own
                // temperature, so the fit compares nominals against compensated readings.
                pNomBeforeTr[i] = new AsiPoint3D(df.Measurements[i].PointNom);
                pHomBeforeTr[i] = new AsiPoint3D(df.Measurements[i].Point);
                pHomBeforeTr[i] = CalibratePoint(pHomBeforeTr[i], true,
                    Mapper, df.Measurements[i].Temperature);
            }

            // Later slots are shifted by nExtraPt: with the bounding box at index 2, slots 0 to 2
            // take measurements 0 to 2, slot 3 is synthesized and slot 4 takes measurement 3.
            // Without a bounding box nOriginPt and nExtraPt are 0 and this loop fills every slot.
            for (i = nOriginPt + nExtraPt; i < n; ++i)
            {
                pNomBeforeTr[i] = new AsiPoint3D(df.Measurements[i - nExtraPt].PointNom);
                pHomBeforeTr[i] = new AsiPoint3D(df.Measurements[i - nExtraPt].Point);
                pHomBeforeTr[i] = CalibratePoint(pHomBeforeTr[i], true,
                    Mapper, df.Measurements[i - nExtraPt].Temperature);
            }

            // Calc AxisPoint
            if (nOriginPt > 0)
            {
                // Finds the nominal point nearest the axis point, skipping the synthesized slot,
                // which is still empty. Only points closer than the starting Distance of 1000
                // qualify; if none does, nBoundBoxPt stays -1 and the indexing below throws.
                for (i = 0; i < n; ++i)
                {
                    if ((i != nOriginPt) && (i != nAxisPoint))
                    {
                        distnew = pNomBeforeTr[i].Distance(pNomBeforeTr[nAxisPoint]);
                        if (distnew < Distance)
                        {
                            Distance = distnew;
                            nBoundBoxPt = i;
                        }
                    }
                }

                // Unit vector pointing from the axis point toward that nearest point.
                SenCosX = (pNomBeforeTr[nBoundBoxPt].X - pNomBeforeTr[nAxisPoint].X) / Distance;
                SenCosY = (pNomBeforeTr[nBoundBoxPt].Y - pNomBeforeTr[nAxisPoint].Y) / Distance;
                SenCosZ = (pNomBeforeTr[nBoundBoxPt].Z - pNomBeforeTr[nAxisPoint].Z) / Distance;

                xorth = 1.0;
                yorth = 0.0;
                zorth = 0.0;

                // The helper axis is Z when the direction's X component outweighs its Z component,
                // otherwise X, so the smaller of those two components is chosen.
                if (Math.Abs(SenCosX) > Math.Abs(SenCosZ))
                {
                    xorth = 0.0;
                    zorth = 1.0;
                }

                OrthCrossX = SenCosX * zorth;
                OrthCrossY = SenCosZ * xorth - SenCosX * zorth;
                OrthCrossZ = -SenCosY * xorth;

                // The vector built from the direction and the helper axis is scaled to unit length
                // and becomes the direction of the synthesized point.
                coslen = Math.Sqrt(Math.Abs(OrthCrossX * OrthCrossX + OrthCrossY * OrthCrossY + OrthCrossZ * OrthCrossZ));
                OrthCrossX /= coslen;
                OrthCrossY /= coslen;
                OrthCrossZ /= coslen;

                // The synthesized nominal lies Distance from the axis point along that unit
                // vector, as far away as the nearest point.
                pNomBeforeTr[nOriginPt] = new AsiPoint3D(pNomBeforeTr[nAxisPoint].X + OrthCrossX * Distance,
                    pNomBeforeTr[nAxisPoint].Y + OrthCrossY * Distance,
                    pNomBeforeTr[nAxisPoint].Z + OrthCrossZ * Distance);
                // Its measured counterpart is the nominal mapped through the current transform, so
                // its residual in the first pass is zero.
                pHomBeforeTr[nOriginPt] = df.Transform.Multiply(pNomBeforeTr[nOriginPt]);
            }

            // If some other point lies more than about 45.6 degrees off the nearest-point
            // direction as seen from the axis point (absolute cosine below 0.7), the real points
            // are not all on one line, and the synthesized slot gets weight 0.
            if (n > 3 && nOriginPt != 0)
            {
                for (i = 0; i < n; ++i)
                    if (i != nOriginPt && i != nBoundBoxPt && i != nAxisPoint)
                    {
                        xorth = pNomBeforeTr[i].X - pNomBeforeTr[nAxisPoint].X;
                        yorth = pNomBeforeTr[i].Y - pNomBeforeTr[nAxisPoint].Y;
                        zorth = pNomBeforeTr[i].Z - pNomBeforeTr[nAxisPoint].Z;
                        coslen = Math.Sqrt(Math.Abs(xorth * xorth + yorth * yorth + zorth * zorth));
                        xorth /= coslen;
                        yorth /= coslen;
                        zorth /= coslen;
                        if (Math.Abs(SenCosX * xorth + SenCosY * yorth + SenCosZ * zorth) < 0.7)
                        {
                            dWeight[nOriginPt] = 0;
                            break;
                        }
                    }
            }
            // Only after that, with more than four slots: if any two other points, seen from the
            // nearest point, differ in direction by more than about 45.6 degrees, the axis point
            // also gets weight 0. The break leaves only the inner loop, and zeroing the weight
            // again changes nothing.
            if (n > 4 && nOriginPt != 0 && nAxisPoint != -1 && dWeight[nOriginPt] == 0.0)
            {
                for (i = 0; i < n; ++i)
                    if (i != nOriginPt && i != nBoundBoxPt && i != nAxisPoint)
                    {
                        cosa = pNomBeforeTr[i].X - pNomBeforeTr[nBoundBoxPt].X;
                        cosb = pNomBeforeTr[i].Y - pNomBeforeTr[nBoundBoxPt].Y;
                        cosg = pNomBeforeTr[i].Z - pNomBeforeTr[nBoundBoxPt].Z;
                        coslen = Math.Sqrt(Math.Abs(cosa * cosa + cosb * cosb + cosg * cosg));
                        cosa /= coslen;
                        cosb /= coslen;
                        cosg /= coslen;

                        for (k = i + 1; k < n; ++k)
                            if (k != nOriginPt && k != nBoundBoxPt && k != nAxisPoint)
                            {
                                xorth = pNomBeforeTr[k].X - pNomBeforeTr[nBoundBoxPt].X;
                                yorth = pNomBeforeTr[k].Y - pNomBeforeTr[nBoundBoxPt].Y;
                                zorth = pNomBeforeTr[k].Z - pNomBeforeTr[nBoundBoxPt].Z;
                                coslen = Math.Sqrt(Math.Abs(xorth * xorth + yorth * yorth + zorth * zorth));
                                xorth /= coslen;
                                yorth /= coslen;
                                zorth /= coslen;
                                if (Math.Abs(cosa * xorth + cosb * yorth + cosg * zorth) < 0.7)
                                {
                                    dWeight[nAxisPoint] = 0;
                                    break;
                                }
                            }
                    }
            }

            // The weight sum normalizes the normal equations; with six slots and both weights
            // zeroed it is 4.
            dNrWeights = 0.0;
            for (i = 0; i < n; ++i) dNrWeights += dWeight[i];

            //Calc iter
            while ((dA > delAzEpsilon) || (dO > delWEpsilon))
            {
                // Each pass linearizes around originalTransform and solves for a six-value
                // correction: three angles followed by three origin offsets.
                iter++;

                for (i = 0; i < n; ++i)
                {
                    pNomAfterTr[i] = df.Transform.Multiply(pNomBeforeTr[i]);
                }
                // RMS before the step, used below to reject a step that makes the fit worse.
                RMS1 = RMS_Transform(pHomBeforeTr, pNomAfterTr, dWeight, n);

                // The names are crossed: cos_alpha and sin_alpha come from Gamma and cos_gamma and
                // sin_gamma from Alpha, and the derivative formulas below are written for this
                // pairing.
                cos_alpha = Math.Cos(originalTransform.Matrix.Gamma);
                sin_alpha = Math.Sin(originalTransform.Matrix.Gamma);
                cos_beta = Math.Cos(originalTransform.Matrix.Beta);
                sin_beta = Math.Sin(originalTransform.Matrix.Beta);
                cos_gamma = Math.Cos(originalTransform.Matrix.Alpha);
                sin_gamma = Math.Sin(originalTransform.Matrix.Alpha);

                for (i = 0; i < n; ++i)
                {
                    // Residual per axis is transformed nominal minus corrected measurement.
                    dSenZMeas[i] = pNomAfterTr[i].X - pHomBeforeTr[i].X;
                    dSenAMeas[i] = pNomAfterTr[i].Y - pHomBeforeTr[i].Y;
                    dSenBMeas[i] = pNomAfterTr[i].Z - pHomBeforeTr[i].Z;

                    // Rows of the Jacobian: partial derivatives of each transformed coordinate
                    // with respect to the three angles, taken at the untransformed nominal; the X
                    // row has no first-angle term.
                    dXdAlpha[i] = 0.0;
                    dXdBeta[i] = -sin_beta * cos_alpha * pNomBeforeTr[i].X
                        - sin_beta * sin_alpha * pNomBeforeTr[i].Y
                        - cos_beta * pNomBeforeTr[i].Z;
                    dXdGamma[i] = -cos_beta * sin_alpha * pNomBeforeTr[i].X
                        + cos_beta * cos_alpha * pNomBeforeTr[i].Y;

                    dYdAlpha[i] = (sin_gamma * sin_alpha + cos_gamma * sin_beta * cos_alpha) * pNomBeforeTr[i].X
                        + (-sin_gamma * cos_alpha + cos_gamma * sin_beta * sin_alpha) * pNomBeforeTr[i].Y
                        + cos_gamma * pNomBeforeTr[i].Z;
                    dYdBeta[i] = sin_gamma * cos_beta * cos_alpha * pNomBeforeTr[i].X
                        + sin_gamma * cos_beta * sin_alpha * pNomBeforeTr[i].Y
                        - sin_gamma * sin_beta * pNomBeforeTr[i].Z;
                    dYdGamma[i] = (-cos_gamma * cos_alpha - sin_gamma * sin_beta * sin_alpha) * pNomBeforeTr[i].X
                        + (-cos_gamma * sin_alpha + sin_gamma * sin_beta * cos_alpha) * pNomBeforeTr[i].Y;

                    dZdAlpha[i] = (cos_gamma * sin_alpha - sin_gamma * sin_beta * cos_alpha) * pNomBeforeTr[i].X
                        + (-cos_gamma * cos_alpha - sin_gamma * sin_beta * sin_alpha) * pNomBeforeTr[i].Y
                        - sin_gamma * cos_beta * pNomBeforeTr[i].Z;
                    dZdBeta[i] = cos_gamma * cos_beta * cos_alpha * pNomBeforeTr[i].X
                        + cos_gamma * cos_beta * sin_alpha * pNomBeforeTr[i].Y
                        - cos_gamma * sin_beta * pNomBeforeTr[i].Z;
                    dZdGamma[i] = (sin_gamma * cos_alpha - cos_gamma * sin_beta * sin_alpha) * pNomBeforeTr[i].X
                        + (sin_gamma * sin_alpha + cos_gamma * sin_beta * cos_alpha) * pNomBeforeTr[i].Y;
                }

                // The accumulators are summed with += below, so they must be cleared on every
                // pass.
                for (i = 0; i < 6; ++i)
                {
                    vec[i] = 0.0;
                    for (m = 0; m < 6; ++m)
                        cMat[i, m] = 0.0;
                }

                // Builds the weighted normal equations: vec gets Jacobian-transpose times
                // residual, and the upper triangle of cMat gets the angle-angle products and the
                // angle-origin cross terms. An origin offset's derivative is 1 for its own axis
                // and 0 otherwise, which is why those entries are plain sums.
                for (i = 0; i < n; ++i)
                {
                    vec[0] += (dSenZMeas[i] * dXdAlpha[i] +
                               dSenAMeas[i] * dYdAlpha[i] +
                               dSenBMeas[i] * dZdAlpha[i]) * dWeight[i];
                    vec[1] += (dSenZMeas[i] * dXdBeta[i] +
                               dSenAMeas[i] * dYdBeta[i] +
                               dSenBMeas[i] * dZdBeta[i]) * dWeight[i];
                    vec[2] += (dSenZMeas[i] * dXdGamma[i] +
                               dSenAMeas[i] * dYdGamma[i] +
                               dSenBMeas[i] * dZdGamma[i]) * dWeight[i];
                    vec[3] += dSenZMeas[i] * dWeight[i];
                    vec[4] += dSenAMeas[i] * dWeight[i];
                    vec[5] += dSenBMeas[i] * dWeight[i];

                    cMat[0, 0] += (dXdAlpha[i] * dXdAlpha[i] +
                                   dYdAlpha[i] * dYdAlpha[i] +
                                   dZdAlpha[i] * dZdAlpha[i]) * dWeight[i];
                    cMat[0, 1] += (dXdAlpha[i] * dXdBeta[i] +
                                   dYdAlpha[i] * dYdBeta[i] +
                                   dZdAlpha[i] * dZdBeta[i]) * dWeight[i];
                    cMat[0, 2] += (dXdAlpha[i] * dXdGamma[i] +
                                   dYdAlpha[i] * dYdGamma[i] +
                                   dZdAlpha[i] * dZdGamma[i]) * dWeight[i];
                    cMat[0, 3] += dXdAlpha[i] * dWeight[i];
                    cMat[0, 4] += dYdAlpha[i] * dWeight[i];
                    cMat[0, 5] += dZdAlpha[i] * dWeight[i];

                    cMat[1, 1] += (dXdBeta[i] * dXdBeta[i] +
                                   dYdBeta[i] * dYdBeta[i] +
                                   dZdBeta[i] * dZdBeta[i]) * dWeight[i];
                    cMat[1, 2] += (dXdBeta[i] * dXdGamma[i] +
                                   dYdBeta[i] * dYdGamma[i] +
                                   dZdBeta[i] * dZdGamma[i]) * dWeight[i];
                    cMat[1, 3] += dXdBeta[i] * dWeight[i];
                    cMat[1, 4] += dYdBeta[i] * dWeight[i];
                    cMat[1, 5] += dZdBeta[i] * dWeight[i];

                    cMat[2, 2] += (dXdGamma[i] * dXdGamma[i] +
                                   dYdGamma[i] * dYdGamma[i] +
                                   dZdGamma[i] * dZdGamma[i]) * dWeight[i];
                    cMat[2, 3] += dXdGamma[i] * dWeight[i];
                    cMat[2, 4] += dYdGamma[i] * dWeight[i];
                    cMat[2, 5] += dZdGamma[i] * dWeight[i];
                }

                // Divides by the weight sum and mirrors the upper triangle into the lower one,
                // giving a symmetric matrix.
                for (i = 0; i < 6; ++i)
                {
                    vec[i] /= dNrWeights;
                    for (m = 0; m <= i; ++m)
                    {
                        cMat[m, i] /= dNrWeights;
                        cMat[i, m] = cMat[m, i];
                    }
                }

                // The origin block after normalization is the identity: each origin term's own
                // entry is the weight sum divided by itself, 1.0, and its cross entries stay 0.
                cMat[3, 3] = 1.0;
                cMat[4, 4] = 1.0;
                cMat[5, 5] = 1.0;

                // delta is read back below as the correction, angles in 0 to 2 and origin offsets
                // in 3 to 5.
                CalCalc.SysLinEq(cMat, vec, delta);

                // Step sizes for the angles and for the origin; the loop ends only when both are
                // at or below 1e-6.
                dA = Math.Sqrt(Math.Abs(delta[0] * delta[0] + delta[1] * delta[1] + delta[2] * delta[2]));
                dO = Math.Sqrt(Math.Abs(delta[3] * delta[3] + delta[4] * delta[4] + delta[5] * delta[5]));
                // The correction is subtracted from originalTransform's values; newTransform is
                // the same object on every pass.
                newTransform.Matrix.Set(originalTransform.Matrix.Alpha - delta[0],
                    originalTransform.Matrix.Beta - delta[1],
                    originalTransform.Matrix.Gamma - delta[2]);
                newTransform.Origin = new AsiPoint3D(originalTransform.Origin.X - delta[3],
                    originalTransform.Origin.Y - delta[4],
                    originalTransform.Origin.Z - delta[5]);

                for (i = 0; i < n; ++i)
                {
                    pNomAfterTr[i] = newTransform.Multiply(pNomBeforeTr[i]);
                }
                RMS2 = RMS_Transform(pHomBeforeTr, pNomAfterTr, dWeight, n);
                // A step raising the weighted RMS by more than 1e-6 is rejected: retVal becomes 1
                // and the transform keeps its values from before the step.
                if (RMS2 > RMS1 + 0.000001)
                {
                    retVal = 1;
                    break;
                }

                // An accepted step is applied before the pass limit is checked, so the step from
                // the 30th pass is still kept when retVal becomes 2.
                originalTransform.SetTransform(newTransform);

                if (iter == maxIter)
                {
                    retVal = 2;
                    break;
                }
            }

            return retVal;
        }

        /// <summary>Calibrates the point using associated compensation to correct the point</summary>
        /// <param name="pt">Measured 3D point </param>
        /// <param name="bCal">Calibration value</param>
        /// <param name="mapper">Mapper</param>
        /// <param name="temperature">Temperature</param>
        /// <returns>(x, y, z) corrected points</returns>
        private AsiPoint3D CalibratePoint(AsiPoint3D pt, bool bCal, TMapper mapper, double temperature)
        {
            // Wraps the point in a temporary measurement whose AER is derived from it and whose
            // temperature is set, so Calibrate sees both forms; only the corrected Point is
            // returned.
            CalDriveFileMeasurement dfm = new CalDriveFileMeasurement();
            dfm.Point = pt;
            dfm.AER = AzElRange.FromPoint(pt);
            dfm.Temperature = temperature;
            dfm.Calibrate(bCal, mapper);
            return dfm.Point;
        }

        /// <summary>Quickly evaluate the Ax and Ay compensations by selecting the best pair of measurement points.</summary>
        /// <param name="df"> Input drive file with measurement results </param>
        /// <param name="bTransformNominals">Boolean to indicate whether to do a transformation or not</param>
        /// <returns>The state to indicate success or failure</returns>
        public int QuickCalEvaluateAxAy(CalDriveFile df, bool bTransformNominals)
        {
            // More than nMinCount qualifying pairs are needed for status 0, so at least two.
            int nMinCount = 1;

            // Only the first half of the measurements is used.
            int nMeasCnt = (df.MeasurementsMinusDrift.Count + 1) / 2;

            int i, k;
            // Status is 8 when no pair's model beats the threshold, 9 when one does but only one
            // pair qualified, and 0 otherwise.
            int retVal = 8;
            int nCount = 0;

            double xa, xb, za, zb, md, me;
            double cost, sint, sinp, cosp, cost2, sint2, sinp2, cosp2, dxa, dxb, dya, dyb, dza, dzb, dnf, dnh;
            double deltaR, dDist, dModel;
            // Starting at 100 means a pair whose model is 100 or more is never recorded.
            double dBestModel = 100;
            double dTheta1, dTheta2;

            CalDriveFileMeasurement[] arrMeas = new CalDriveFileMeasurement[nMeasCnt];

            // Pairs qualify only with an azimuth gap strictly between 25 and 115 degrees.
            dTheta1 = D2R * 25.0;
            dTheta2 = D2R * 115.0;

            // Copies the first (Count + 1) / 2 entries, 5 of 9 for example; with
            // bTransformNominals the measured Point is replaced by the nominal mapped through the
            // drive file's transform, and AER is recomputed from it.
            for (i = 0; i < nMeasCnt; ++i)
            {
                arrMeas[i] = new CalDriveFileMeasurement(df.MeasurementsMinusDrift[i]);
                if (bTransformNominals)
                {
                    arrMeas[i].Point = df.Transform.Multiply(arrMeas[i].PointNom);
                    arrMeas[i].AER = AzElRange.FromPoint(arrMeas[i].Point);
                }
            }

            for (i = 0; i < nMeasCnt; ++i)
            {
                for (k = i+1 ; k < nMeasCnt; ++k)
                {
                    // The gap is wrapped into 0 to pi: azimuths of 350 and 10 degrees differ by
                    // 340, which becomes 20, so that pair is rejected.
                    deltaR = Math.Abs(arrMeas[i].Az - arrMeas[k].Az);
                    if (deltaR > Math.PI)
                        deltaR = Math.Abs(deltaR - 2 * Math.PI);

                    // Bounding-box targets never form a pair, whatever their azimuth gap.
                    if ((arrMeas[i].TargetType != TargetType.BoundingBox) && 
                        (arrMeas[k].TargetType != TargetType.BoundingBox) &&
                        (deltaR > dTheta1) && (deltaR < dTheta2))
                    {
                        // nCount counts every qualifying pair, not only those that improve the
                        // best model.
                        nCount++;

                        cost = Math.Cos(arrMeas[i].El);
                        sint = Math.Sin(arrMeas[i].El);
                        sinp = Math.Sin(arrMeas[i].Az);
                        cosp = Math.Cos(arrMeas[i].Az);

                        cost2 = Math.Cos(arrMeas[k].El);
                        sint2 = Math.Sin(arrMeas[k].El);
                        sinp2 = Math.Sin(arrMeas[k].Az);
                        cosp2 = Math.Cos(arrMeas[k].Az);

                        // Per-point terms from range, elevation and azimuth: the b and h terms
                        // come from point i and the a and f terms from point k, while za comes
                        // from point i and zb from point k.
                        dxb = -arrMeas[i].Range * (sint * cosp * cosp - sinp * sinp);
                        dxa = -arrMeas[k].Range * (sint2 * cosp2 * cosp2 - sinp2 * sinp2);

                        dzb = arrMeas[i].Range * (sint + 1.0) * sinp * cosp;
                        dza = arrMeas[k].Range * (sint2 + 1.0) * sinp2 * cosp2;

                        dyb = arrMeas[i].Range * cost * cosp;
                        dya = arrMeas[k].Range * cost2 * cosp2;

                        dnh = -arrMeas[i].Range * (sint + 1.0) * sinp * cosp;
                        dnf = -arrMeas[k].Range * (sint2 + 1.0) * sinp2 * cosp2;

                        xb = arrMeas[i].Range * (sint * sinp * sinp - cosp * cosp);
                        xa = arrMeas[k].Range * (sint2 * sinp2 * sinp2 - cosp2 * cosp2);
                        za = arrMeas[i].Range * cost * sinp;
                        zb = arrMeas[k].Range * cost2 * sinp2;

                        // md and me take dot products of the coordinate difference between the two
                        // points with differences of these terms; a larger sqrt(md² + me²) gives a
                        // smaller model value.
                        md = 2 * (arrMeas[i].X - arrMeas[k].X) * (dzb - dza) +
                            2 * (arrMeas[i].Y - arrMeas[k].Y) * (dyb - dya) +
                            2 * (arrMeas[i].Z - arrMeas[k].Z) * (dxb - dxa);

                        me = 2 * (arrMeas[i].X - arrMeas[k].X) * (xb - xa) +
                            2 * (arrMeas[i].Y - arrMeas[k].Y) * (za - zb) +
                            2 * (arrMeas[i].Z - arrMeas[k].Z) * (dnh - dnf);

                        dDist = arrMeas[i].Point.Distance(arrMeas[k].Point);

                        // The model grows with the distance between the two points and with DRTH,
                        // and shrinks as the projections grow; the smallest value wins.
                        dModel = 14.32394487827058 * dDist * DRTH / Math.Sqrt(me * me + md * md);

                        // The best pair's indices and model are written into CompOut as soon as
                        // they improve, so they are set even when the method then returns 8 or 9.
                        if (dModel < dBestModel)
                        {
                            dBestModel = dModel;
                            CompOut.m_n1_axay = i;
                            CompOut.m_n2_axay = k;
                            CompOut.m_dDaxay_model = dBestModel;
                        }
                    }
                }
            }

            // The status changes from 8 only when the best model falls below this threshold.
            if (dBestModel < 0.0003747143980155584)
            {
                retVal = 9;
                if (nCount > nMinCount) retVal = 0;
            }

            return retVal;
        }

        /// <summary>
        /// Weighted RMS distance between measured points and transformed nominals over the first
        /// nCount slots: weights 1 and 0 with squared distances 4 and 9 give sqrt(4 / 1) = 2. A
        /// total weight of zero makes the result NaN.
        /// </summary>
        private double RMS_Transform(AsiPoint3D[] pVecMeas, AsiPoint3D[] pVecNomTr, double[] pDWeight, int nCount)
        {
            double dDeviation = 0.0;
            double dX, dY, dZ;
            double dTotWeight = 0.0;

            for (int i = 0; i < nCount; ++i)
            {
                dTotWeight += pDWeight[i];
                dX = pVecMeas[i].X - pVecNomTr[i].X;
                dY = pVecMeas[i].Y - pVecNomTr[i].Y;
                dZ = pVecMeas[i].Z - pVecNomTr[i].Z;
                dDeviation += (dX * dX + dY * dY + dZ * dZ) * pDWeight[i];
            }

            dDeviation = Math.Sqrt(Math.Abs(dDeviation / dTotWeight));

            return dDeviation;
        }

        /// <summary>Serializes the data to an XML stream</summary>
        /// <param name="xw">Input XML Writer</param>
        public override void XmlSerialize(System.Xml.XmlWriter xw)
        {
            // Writes one element whose attributes are the version and IsReadOnly and whose
            // children wrap CompOut, Mapper and InputMapper in that order; XmlDeserialize reads
            // them back in the same order.
            xw.WriteStartElement("ClrCalCalculationData");

            xw.WriteAttributeString("Version", Version.ToString());
            xw.WriteAttributeString("IsReadOnly", IsReadOnly.ToString());

            xw.WriteStartElement("CompOut");
            CompOut.XmlSerialize(xw);
            xw.WriteEndElement();

            xw.WriteStartElement("Mapper");
            Mapper.XmlSerialize(xw);
            xw.WriteEndElement();

            xw.WriteStartElement("InputMapper");
            InputMapper.XmlSerialize(xw);
            xw.WriteEndElement();

            xw.WriteEndElement();
        }

        /// <summary>Deserializes the data from an XML stream</summary>
        /// <param name="xr">Input XML Reader</param>
        public override void XmlDeserialize(System.Xml.XmlReader xr)
        {
            // The reader must be on the opening ClrCalCalculationData element; anything else
            // throws.
            if (xr.NodeType != System.Xml.XmlNodeType.Element || xr.Name != "ClrCalCalculationData")
                throw new Exception("Invalid XML Encountered in ClrCalCalculationData");

            // The version is parsed with the invariant culture and IsReadOnly with bool.Parse,
            // which accepts the 'True' and 'False' that XmlSerialize writes; a missing attribute
            // makes the parse throw.
            xr.MoveToAttribute("Version");
            int version = int.Parse(xr.Value, System.Globalization.CultureInfo.InvariantCulture);

            xr.MoveToAttribute("IsReadOnly");
            IsReadOnly = bool.Parse(xr.Value);

            // Moves from the attribute to the first node inside the element.
            xr.Read();

            // Each child is optional but must come in the written order; the reader steps into it,
            // the object reads its content, then the child's end tag is consumed, so each inner
            // XmlDeserialize must leave the reader on that end tag.
            if (xr.NodeType == System.Xml.XmlNodeType.Element && xr.Name == "CompOut")
            {
                xr.Read();
                CompOut.XmlDeserialize(xr);
                xr.ReadEndElement();
            }

            if (xr.NodeType == System.Xml.XmlNodeType.Element && xr.Name == "Mapper")
            {
                xr.Read();
                Mapper.XmlDeserialize(xr);
                xr.ReadEndElement();
            }

            if (xr.NodeType == System.Xml.XmlNodeType.Element && xr.Name == "InputMapper")
            {
                xr.Read();
                InputMapper.XmlDeserialize(xr);
                xr.ReadEndElement();
            }

            // Consumes the closing tag; a child that is unknown or out of order is left in place
            // and makes ReadEndElement throw XmlException.
            xr.ReadEndElement();
        }

        /// <summary>Gets the xml version number</summary>
        public override int Version
        {
            // Same value as c_nVerNum, written as the Version attribute by XmlSerialize.
            get { return c_nVerNum; }
        }
    }
}
