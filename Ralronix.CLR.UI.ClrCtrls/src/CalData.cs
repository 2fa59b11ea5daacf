using System;
using System.IO;
using System.Xml;
using Ralronix.CLR.UI.ClrSoftware;

namespace Ralronix.CLR.UI.ClrCtrls
{
    /// <summary>
    /// One section of a calibration (settings, linearization, environment, measurements,
    /// calculation). A section whose input is complete is marked read-only; the calculation runs
    /// only when every input section is.
    /// </summary>
    internal class CalData
    {
        private CalibrationData _parentData;
        private bool _bIsReadOnly;

        public CalData(CalibrationData parentData)
        {
            _parentData = parentData;
        }

        /// <summary>The calibration this section belongs to.</summary>
        public CalibrationData ParentData
        {
            get { return _parentData; }
        }

        public bool IsReadOnly
        {
            get { return _bIsReadOnly; }
            set { _bIsReadOnly = value; }
        }

        /// <summary>Back to an empty, editable section.</summary>
        public virtual void Reset()
        {
            _bIsReadOnly = false;
        }

        public virtual void LoadRawData(StreamReader sr)
        {
        }

        public virtual void LoadParameters(StreamReader sr)
        {
        }

        public virtual void XmlSerialize(XmlWriter xw)
        {
            xw.WriteAttributeString("Version", Version.ToString());
            xw.WriteAttributeString("IsReadOnly", IsReadOnly.ToString());
        }

        public virtual void XmlDeserialize(XmlReader xr)
        {
            IsReadOnly = bool.Parse(xr.GetAttribute("IsReadOnly"));
        }

        /// <summary>Version number of the section's XML form.</summary>
        public virtual int Version
        {
            get { return 1; }
        }
    }
}
