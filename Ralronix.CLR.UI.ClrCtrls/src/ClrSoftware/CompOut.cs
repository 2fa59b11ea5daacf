using System;
using System.Xml;

namespace Ralronix.CLR.UI.ClrSoftware
{
    /// <summary>
    /// Output of the compensation calculation: the readings chosen for each step (two indexes
    /// each, 0 and 0 while not chosen), the model deviation of the ax/ay pair and the
    /// confidence of the result.
    /// </summary>
    internal class CompOut
    {
        /// <summary>Front readings of the pair that evaluates ax/ay (QuickCalEvaluateAxAy).</summary>
        public int m_n1_axay, m_n2_axay;
        /// <summary>Near-view reading and inner-view reading of the collimation pair (SelectPair_d2cm).</summary>
        public int m_n1_cm, m_n2_cm;
        /// <summary>Near-view reading and inner-view reading of the range pair (SelectPair_d2cm).</summary>
        public int m_n1_d2, m_n2_d2;
        /// <summary>Front readings of the two targets read on both faces that evaluate x0/y0, nearer first (Evaluate_x0y0).</summary>
        public int m_n1_x0y0, m_n2_x0y0;
        /// <summary>Confidence (0-100) of the result, from its residuals.</summary>
        public int m_nConf;
        public double m_dDaxay_model;

        public void Reset()
        {
            m_n1_axay = m_n2_axay = m_n1_cm = m_n2_cm = m_n1_d2 = m_n2_d2 = m_n1_x0y0 = m_n2_x0y0 = 0;
            m_nConf = 0;
            m_dDaxay_model = 0;
        }

        /// <summary>Writes the values as elements of the current element.</summary>
        public void XmlSerialize(XmlWriter xw)
        {
            xw.WriteElementString("n1_axay", XmlConvert.ToString(m_n1_axay));
            xw.WriteElementString("n2_axay", XmlConvert.ToString(m_n2_axay));
            xw.WriteElementString("n1_cm", XmlConvert.ToString(m_n1_cm));
            xw.WriteElementString("n2_cm", XmlConvert.ToString(m_n2_cm));
            xw.WriteElementString("n1_d2", XmlConvert.ToString(m_n1_d2));
            xw.WriteElementString("n2_d2", XmlConvert.ToString(m_n2_d2));
            xw.WriteElementString("n1_x0y0", XmlConvert.ToString(m_n1_x0y0));
            xw.WriteElementString("n2_x0y0", XmlConvert.ToString(m_n2_x0y0));
            xw.WriteElementString("Conf", XmlConvert.ToString(m_nConf));
            xw.WriteElementString("Daxay_model", XmlConvert.ToString(m_dDaxay_model));
        }

        /// <summary>Reads the elements XmlSerialize wrote, leaving the reader on the end element.</summary>
        public void XmlDeserialize(XmlReader xr)
        {
            m_n1_axay = xr.ReadElementContentAsInt("n1_axay", "");
            m_n2_axay = xr.ReadElementContentAsInt("n2_axay", "");
            m_n1_cm = xr.ReadElementContentAsInt("n1_cm", "");
            m_n2_cm = xr.ReadElementContentAsInt("n2_cm", "");
            m_n1_d2 = xr.ReadElementContentAsInt("n1_d2", "");
            m_n2_d2 = xr.ReadElementContentAsInt("n2_d2", "");
            m_n1_x0y0 = xr.ReadElementContentAsInt("n1_x0y0", "");
            m_n2_x0y0 = xr.ReadElementContentAsInt("n2_x0y0", "");
            m_nConf = xr.ReadElementContentAsInt("Conf", "");
            m_dDaxay_model = xr.ReadElementContentAsDouble("Daxay_model", "");
        }
    }
}
