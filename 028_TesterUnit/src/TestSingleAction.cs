/*
 * Holds one test step's definition, filled either from an XML node by FromXml or through the
 * five-argument constructor. SingleActionHndler reads it to build the command to send and to judge
 * the reply.
 */
using System;
using System.Xml;

namespace TesterUnit
{
    public class TestSingleAction
    {
        #region enum TestActionType

        /// <summary>
        /// CR, SetValue and ControllerFunction pass on an OK reply. GetValue is checked
        /// numerically. Function passes unchecked. Delay sleeps for Value milliseconds without
        /// sending anything.
        /// </summary>
        public enum TestActionType
        {
            CR,
            SetValue,
            GetValue,
            ControllerFunction,
            Function,
            Delay
        }

        #endregion

        #region public TestActionType ActionType

        public TestActionType ActionType
        {
            get { return m_ActionType; }
            set { m_ActionType = value; }
        }

        #endregion

        #region private TestActionType m_ActionType

        private TestActionType m_ActionType;

        #endregion
        
        #region public string Command

        public string Command
        {
            get { return m_Command; }
            set { m_Command = value; }
        }

        #endregion

        #region private string m_Command

        private string m_Command = "";

        #endregion

        #region private int values

        /// <summary>
        /// Sent after '=' for SetValue steps. For Delay steps it is the wait in milliseconds, and
        /// it is overwritten at run time for burn-in steps.
        /// </summary>
        private int m_Value;

        public int Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }

        #endregion

        #region private string m_CommType

        private string m_CommType = "";

        public string CommType
        {
            get { return m_CommType; }
            set { m_CommType = value; }
        }

        #endregion

        #region private string m_Parameter

        /// <summary>
        /// The text "BurnInTime" on a Delay step makes the wait come from the burn-in time instead
        /// of Value.
        /// </summary>
        private string m_Parameter = "";
        public string Parameter
        {
            get { return m_Parameter; }
            set { m_Parameter = value; }
        }

        #endregion

        #region TestResultCheckData m_TestResultCheckData

        /// <summary>
        /// Null unless the XML has a ChaeckReplay element. GetValue steps need it, because
        /// CheckResult reads it without a null check.
        /// </summary>
        private TestResultCheckData m_TestResultCheckData;

        public TestResultCheckData CheckTestResult
        {
            get { return m_TestResultCheckData; }
            set { m_TestResultCheckData = value; }
        }

        #endregion

        #region public TestSingleAction()

        public TestSingleAction()
        {

        }

        #endregion

        #region public TestSingleAction(TestActionType actionType, string command, int value, int minValue, int maxValue)

        /// <summary>
        /// Leaves CheckTestResult null, so a GetValue step built this way needs one assigned before
        /// it runs.
        /// </summary>
        public TestSingleAction(TestActionType actionType, string command, int value, int minValue, int maxValue)
        {
            m_ActionType = actionType;
            m_Command = command;
            m_Value = value;
        }

        #endregion

        #region private int GetIntValue(string str)

        /// <summary>
        /// Null or empty text gives 0, and so does text that does not parse.
        /// </summary>
        private int GetIntValue(string str)
        {
            if (str == null || str == "")
            {
                return 0;
            }
            int retValue;
            int.TryParse(str, out retValue);
            return retValue;
        }

        #endregion

        #region public void FromXml(XmlNode actionNode)

        /// <summary>
        /// Element names are matched exactly and case-sensitively, including the ChaeckReplay
        /// spelling. Unknown children are skipped, and a repeated element overwrites the earlier
        /// one. Enum.Parse throws on an ActionType name that is not a member of the enum.
        /// </summary>
        public void FromXml(XmlNode actionNode)
        {
            foreach (XmlNode node in actionNode.ChildNodes)
            {
                if (node.Name == "ActionType")
                {
                    m_ActionType = (TestActionType)Enum.Parse(typeof(TestActionType), node.InnerText);
                }
                else if (node.Name == "Command")
                {
                    m_Command = node.InnerText;
                }
                else if (node.Name == "Value")
                {
                    m_Value = GetIntValue(node.InnerText);
                }
                else if (node.Name == "ChaeckReplay")
                {
                    m_TestResultCheckData = new TestResultCheckData();
                    m_TestResultCheckData.FromXml(node);
                }
                else if (node.Name == "CommType")
                {
                    m_CommType = node.InnerText;
                }
                else if (node.Name == "Parameter")
                {
                    m_Parameter = node.InnerText;
                }
            }
        }

        #endregion
    }
}
