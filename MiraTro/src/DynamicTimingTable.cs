/*
 * Reads and writes galvo timing data as lines of text: a header with a tag and a version, a galvo
 * type number, then one block for the X galvo and one for the Y galvo. Load checks the header with
 * CheckVersionAndID and then fills each block through LoadDynGalvoData. That method reads lines
 * with fixed value counts and hands the step and ramp response lists to LoadResponseData. Save
 * writes the same lines in the same order through SaveDynGalvoData, so the two sides must change
 * together. Every value line is split by one regex, and each line must yield an exact number of
 * matches.
 */
using System;
using Obratec.CoreLaser.Lasers.ParallelProjectors.GalvoTiming.DynamicTiming.Processing;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace MiraTro
{
    /// <summary>
    /// Loads, Stores the Dynamic Timing Table from the File
    /// </summary>
    /// <example>
    /// The file that is being loaded, unfortunately needs to be changed
    /// manually to match the format exactly.
    /// My suggestion is to make a spreadsheet, but formatted in a way that
    /// whatever you enter, can be exported and pasted into a text file.
    /// 
    /// Example...
    /// VTK_DYNAMICS 4
    /// 3
    /// 86.8999977111816406 28.1000003814697266 0.100000001490116119 1.50999999046325684
    /// 11.4499998092651367 160406.296875
    /// 1 0 20
    /// 0 160406.296875 10
    /// 0.229948997243892825 0.790050020245028662
    /// 11.4499998092651367 160406.296875
    /// 2 0 22
    /// 0 160406.296875 10
    /// 0.229948997243892825 0.790050020245028662
    /// 0 20 10 2 0.900000005960464478 5
    /// 0.791840016841888428
    /// 0.759520029830932617
    /// 0.527680039405822754
    /// 0.790050020245028662
    /// 0.527680039405822754
    /// 4
    /// 86.8999977111816406 28.1000003814697266 0.100000001490116119 1.50999999046325684
    /// 11.4499998092651367 160406.296875
    /// 1 0 20
    /// 0 160406.296875 10
    /// 0.229948997243892825 0.790050020245028662
    /// 11.4499998092651367 160406.296875
    /// 2 0 22
    /// 0 160406.296875 10
    /// 0.229948997243892825 0.790050020245028662
    /// 0 20 10 2 0.900000005960464478 5
    /// 0.791840016841888428
    /// 0.759520029830932617
    /// 0.527680039405822754
    /// 0.782630026340484619
    /// 0.547069966793060303
    /// </example>

    [Serializable]
    public class DynamicTimingTable
    {
        /// <summary>
        /// Tag that the first line must start with. It has no digits, so the first numeric match on
        /// that line is the version.
        /// </summary>
        private const string DynamicsID = "VTK_DYNAMICS";
        /// <summary>
        /// Version that Save writes and the highest one Load accepts. Load takes any version from 1
        /// up to this value and reads all of them with the same layout.
        /// </summary>
        private const int DynamicsIDVersion = 4;
        
        /// <summary>
        /// Reads from the reader's current position and uses exactly the lines it needs, leaving
        /// the reader just after the Y block. A line with the wrong number of values, or a value
        /// that int.Parse or double.Parse rejects, ends the load with an exception, and no partial
        /// result is returned.
        /// </summary>
        public static DynTimingData Load(StreamReader reader)
        {
            DynTimingData tdata = new DynTimingData();
            if (!CheckVersionAndID(reader)) { throw new Exception("unknown dynamic timing file"); }

            string oSCGalvotype;
            oSCGalvotype = reader.ReadLine();
            // Matches runs of digits, dots and minus signs, so any non-numeric characters separate
            // the values. A number with an exponent, such as 1E-05, splits into two matches and
            // changes the count.
            string pattern = @"([\d.-]+)";
            MatchCollection values = Regex.Matches(oSCGalvotype, pattern);
            // The galvo type line must hold exactly one number, an integer id such as 3, which
            // GalvoType.GetGalvoType turns into the type.
            if(values.Count!=1) { throw new Exception("Error reading dynamic timing file"); }
            int id = int.Parse(values[0].Value);
            tdata.Galvotype = GalvoType.GetGalvoType(id);

            // X is read before Y because Save writes them in that order. Both blocks share one
            // layout, and nothing in the file marks which axis a block belongs to.
            LoadDynGalvoData(reader, tdata.XGalvoData);
            LoadDynGalvoData(reader, tdata.YGalvoData);

            return tdata;
        }

        /// <summary>
        /// Writes the header, the galvo type id and then the X and Y blocks, in the order Load
        /// expects. The writer is not flushed or closed here.
        /// </summary>
        public static void Save(DynTimingData tdata, StreamWriter writer)
        {
            // 4 Describes the version
            writer.WriteLine("{0} {1}", DynamicsID, DynamicsIDVersion);
            writer.WriteLine("{0}", tdata.Galvotype.ID);

            SaveDynGalvoData(tdata.XGalvoData, writer);
            SaveDynGalvoData(tdata.YGalvoData, writer);
        }

        /// <summary>
        /// Writes one block: the resonance line, the linearity and slew line, the step line,
        /// NumSteps response lines, the ramp line, then NumRamps response lines.
        /// </summary>
        private static void SaveDynGalvoData(DynGalvoData galvoData, StreamWriter writer)
        {
            // Values are written with the invariant culture, so the decimal separator is always a
            // dot. Default double formatting may not round-trip every digit.
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", 
                galvoData.Resonance.Frequency,
                galvoData.Resonance.PeakOffset,
                galvoData.Resonance.PeakEnergy,
                galvoData.Resonance.Decay));
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1}", galvoData.LinearityLimit, galvoData.SlewRate));
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", galvoData.StepSize, galvoData.StepOvershoot, galvoData.NumSteps));
            // The count written on the step line decides how many lines Load reads next.
            // StepResponses must therefore hold at least NumSteps entries, and exactly NumSteps
            // lines are written.
            for(int i=0; i<galvoData.NumSteps; i++)
            {
                int active;
                // Flags are written as 1 or 0, and Load treats any nonzero integer as true.
                active = (galvoData.StepResponses[i].On == true) ? 1 : 0;
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", active, galvoData.StepResponses[i].Step, galvoData.StepResponses[i].Time));
            }
            int val = (galvoData.ShapedRamp == true) ? 1 : 0;
            // Six values, in the order LoadDynGalvoData parses them: shaped-ramp flag, RampNumber,
            // RampInterval, RampSize, RampOvershoot and the ramp count.
            writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3} {4} {5}", val, galvoData.RampNumber, 
                galvoData.RampInterval, galvoData.RampSize,
                galvoData.RampOvershoot, galvoData.NumRamps));
            for (int i = 0; i < galvoData.NumRamps; i++)
            {
                int activeRamp;
                activeRamp = (galvoData.RampResponses[i].On == true) ? 1 : 0;
                writer.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", activeRamp, 
                    galvoData.RampResponses[i].Step, galvoData.RampResponses[i].Time));
            }
        }

        /// <summary>
        /// Returns false when the first line lacks the tag or when its first number is outside 1 to
        /// DynamicsIDVersion. For "VTK_DYNAMICS 4" the first match is 4, so the check passes. The
        /// version must be a plain integer, since int.Parse rejects 4.0.
        /// </summary>
        private static bool CheckVersionAndID(StreamReader reader)
        {
            string firstLine;
            firstLine = reader.ReadLine();
            if (!(firstLine.StartsWith(DynamicsID))) { return false; }
            string pattern = @"([\d.-]+)";
            MatchCollection values = Regex.Matches(firstLine, pattern);
            int version = int.Parse(values[0].Value);
            if (version <= 0 || version > DynamicsIDVersion) { return false; }
            return true;
        }

        /// <summary>
        /// Fills the given galvoData in place rather than returning a new object, so Load passes in
        /// the blocks already held by the new DynTimingData.
        /// </summary>
        private static void LoadDynGalvoData(StreamReader reader, DynGalvoData galvoData)
        {
            string pattern = @"([\d.-]+)";
            string line;
            line = reader.ReadLine();
            MatchCollection values = Regex.Matches(line, pattern);
            if (values.Count != 4) { throw new Exception("Error reading dynamic timing file"); }
            galvoData.Resonance.Frequency = double.Parse(values[0].Value, CultureInfo.InvariantCulture);
            galvoData.Resonance.PeakOffset = double.Parse(values[1].Value, CultureInfo.InvariantCulture);
            galvoData.Resonance.PeakEnergy = double.Parse(values[2].Value, CultureInfo.InvariantCulture);
            galvoData.Resonance.Decay = double.Parse(values[3].Value, CultureInfo.InvariantCulture);

            line = reader.ReadLine();
            values = Regex.Matches(line, pattern);
            if (values.Count != 2) { throw new Exception("Error reading dynamic timing file"); }
            galvoData.LinearityLimit = double.Parse(values[0].Value, CultureInfo.InvariantCulture);
            galvoData.SlewRate = double.Parse(values[1].Value, CultureInfo.InvariantCulture);

            line = reader.ReadLine();
            values = Regex.Matches(line, pattern);
            if (values.Count != 3) { throw new Exception("Error reading dynamic timing file"); }
            // StepSize, RampNumber, RampSize and the two counts are parsed as integers, so a
            // decimal point in any of those fields throws a FormatException.
            galvoData.StepSize = int.Parse(values[0].Value);
            galvoData.StepOvershoot = double.Parse(values[1].Value, CultureInfo.InvariantCulture);
            int numStepResponses = int.Parse(values[2].Value);
            galvoData.StepResponses = LoadResponseData(reader, numStepResponses);

            line = reader.ReadLine();
            values = Regex.Matches(line, pattern);
            if (values.Count != 6) { throw new Exception("Error reading dynamic timing file"); }
            // Any nonzero integer counts as true, so 2 sets ShapedRamp just as 1 does.
            galvoData.ShapedRamp = (int.Parse(values[0].Value) == 0) ? false : true;
            galvoData.RampNumber = int.Parse(values[1].Value);
            galvoData.RampInterval = double.Parse(values[2].Value, CultureInfo.InvariantCulture);
            galvoData.RampSize = int.Parse(values[3].Value);
            galvoData.RampOvershoot = double.Parse(values[4].Value, CultureInfo.InvariantCulture);
            int numRampResponses = int.Parse(values[5].Value);
            galvoData.RampResponses = LoadResponseData(reader, numRampResponses);
        }

        /// <summary>
        /// Reads num lines of three values each into a new array. A count of 0 gives an empty array
        /// and reads no lines. For the line "1 0 20" the event is on, with step 0 and time 20.
        /// </summary>
        private static GalvoResponseEvent[] LoadResponseData(StreamReader reader, int num)
        {
            string pattern = @"([\d.-]+)";
            GalvoResponseEvent[] ra = new GalvoResponseEvent[num];
            for (int i = 0; i < num; i++)
            {
                string line;
                line = reader.ReadLine();
                MatchCollection values = Regex.Matches(line, pattern);
                if (values.Count != 3) { throw new Exception("Error reading dynamic timing file"); }
                bool on = (int.Parse(values[0].Value) == 0) ? false : true;
                double step = double.Parse(values[1].Value, CultureInfo.InvariantCulture);
                double time = double.Parse(values[2].Value, CultureInfo.InvariantCulture);
                ra[i] = new GalvoResponseEvent(on, step, time);
            }
            return ra;
        }
    }
}
