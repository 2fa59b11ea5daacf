/*
 * Holds calibration state for one projector, identified by the serial number given to the
 * constructor. Its fields are public, and the constructor only gives them their starting values.
 */
using System.Windows.Forms;

using Obratec.Coordinates;
using Obratec.CoreLaser;
using Obratec.CoreLaser.Projection.Projection2D;
using Obratec.CoreLaser.Projection.Projection3D;
using Obratec.CoreLaser.Vision;
using Obratec.Cameras;
using Obratec.CoreLaser.Projection.Calibration;
using Obratec.CoreLaser.Projection.Calibration.Display2DCalibration;
using Obratec.CoreLaser.Projection.Calibration.LocalizationCalibration;

namespace MiraTro
{
    public class ProjectorCal
    {
        public string serial;
        public string calStatus;
        public bool calDone;
        public bool calSucceeded;
        public bool saveModel, savePts;
        

        public ProjectorCal(string sn){
            serial = sn;
            calStatus = "Calibration Succeeded";
            // The done and success flags both start false, and the two save options start off, so
            // nothing is saved unless they are set afterwards.
            calDone = false;
            calSucceeded = false;
            savePts = false;
            saveModel = false;
        }

        


    }
}
