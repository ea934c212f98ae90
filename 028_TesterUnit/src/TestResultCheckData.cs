/*
 * Describes how the reply to a test action is checked. It holds a ReplayCheck kind, the mask,
 * single value or min/max range that kind uses, and an optional Parameter name. FromXml fills it
 * from the child elements of a check node. AutomatedTestHandling reads the "FpgaVersion" parameter
 * to fetch the FPGA version before the action starts.
 */
using System;
using System.Xml;

namespace TesterUnit
{
    public class TestResultCheckData
    {
        public enum ReplayCheckType
        {
            OK,
            Value,
            Range,
            Mask,
        };

        public enum MaskType
        {
            And,
            Or
        }

        /// <summary>
        /// Values the XML leaves out keep their defaults: OK, And, 0 and null.
        /// </summary>
        ReplayCheckType m_ReplayCheck;
        MaskType m_MaskType;
        Int32 m_MaskValue;
        Int32 m_Value;
        Int32 m_MinValue;
        Int32 m_MaxValue;
        string m_Parameter;


        public ReplayCheckType ReplayCheck
        {
            get { return m_ReplayCheck; }
            set { m_ReplayCheck = value; }
        }

        public MaskType MaskTypeUsed
        {
            get { return m_MaskType; }
            set { m_MaskType = value; }
        }

        public Int32 MaskValue
        {
            get { return m_MaskValue; }
            set { m_MaskValue = value; }
        }

        public Int32 Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        public Int32 MinValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; }
        }
    
        public Int32 MaxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; }
        }

        public string Parameter
        {
            get { return m_Parameter; }
            set { m_Parameter = value; }
        }

       /// <summary>
       /// Turns text into an Int32 and gives 0 for null, empty or unparsable text. For example,
       /// "12" gives 12, "-5" gives -5 and "0x1F" gives 0.
       /// </summary>
       Int32 GetIntValue(string  str)
        {
            Int32 val =0;

            if( (str != null) && (str != ""))
            {
                Int32.TryParse(str,out val);
              
            }
            return val;
        }
        public void FromXml(XmlNode actionNode)
        {
            foreach (System.Xml.XmlNode node in actionNode.ChildNodes)
            {
                if (node.Name == "ReplayCheck")
                {
                    // Enum.Parse is case-sensitive and throws on unknown names; unrecognised
                    // elements are ignored.
                    ReplayCheck = (ReplayCheckType)Enum.Parse(typeof(ReplayCheckType), node.InnerText);
                }
                else if (node.Name == "MaskType")
                {
                    MaskTypeUsed = (MaskType)Enum.Parse(typeof(MaskType), node.InnerText);
                }
                else if (node.Name == "MaskValue")
                {
                    m_MaskValue = GetIntValue(node.InnerText);
                }
                else if (node.Name == "Value")
                {
                    m_Value = GetIntValue(node.InnerText);
                }
                else if (node.Name == "MinValue")
                {
                    m_MinValue = GetIntValue(node.InnerText);
                }
                else if (node.Name == "MaxValue")
                {
                    m_MaxValue = GetIntValue(node.InnerText);
                }
                else if (node.Name == "Parameter")
                {
                    m_Parameter = node.InnerText;
                }
            }
        }
    }
}
