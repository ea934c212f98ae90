/*
 * Reads a test tree from an XML file and flattens its groups and tests into one indexed list of
 * TestData, while handing the same groups to the checkbox tree view testsList. InitTestsList must
 * run first, because every other method works by index and assumes that list position i and view
 * item i are the same entry. Callers then read which items are checked, count selected tests and
 * color items to show run status.
 */
using System;
using System.Xml;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;

using GeneralServicesForTools;
using SelneNia;



namespace TesterUnit
{
    /// <summary>
    /// Interaction logic for TestListView.xaml
    /// </summary>
    public partial class TestListView : UserControl
    {
        /// <summary>
        /// Flat list filled by each group's GetGroupItems; it stays null until InitTestsList runs.
        /// </summary>
        private List<TestData> m_TestsDataList;
        /// <summary>
        /// Stays 0 if the XML has no such element or its text is not an integer, because TryParse
        /// writes 0 on failure.
        /// </summary>
        int m_StandardTestTimeMillisec;

        public TestListView()
        {
            InitializeComponent();
        }

        public void InitTestsList()
        {
            string TestsXmlPath;

            TestsXmlPath = "PcSuiteData\\Tests.xml";

            CynevexXmlHandler TestsXmlHandler = new CynevexXmlHandler(TestsXmlPath);
            XmlNode TestsXmlNode = TestsXmlHandler.GetFileXmlData();

            List<List<CheckboxTreeViewControl.CheckboxTreeViewItem>> TestGroupsDataList = new List<List<CheckboxTreeViewControl.CheckboxTreeViewItem>>();

            // Rebuilt on each call, so running InitTestsList again does not keep entries from the
            // previous load.
            m_TestsDataList = new List<TestData>();

            foreach (XmlNode GroupNode in TestsXmlNode.ChildNodes)
            {
                // This child is a setting, not a group, so it is read and skipped; every other
                // child is treated as a group.
                if (GroupNode.Name == "StandardTestTimeMillisec")
                {
                    int.TryParse(GroupNode.InnerText, out m_StandardTestTimeMillisec);
                    continue;
                }

                TestData GroupTestData = new TestData();
                GroupTestData.FromXml(GroupNode);
                List<CheckboxTreeViewControl.CheckboxTreeViewItem> GroupTestsList = GroupTestData.GetGroupItemsCheckBoxListData();
                
                // Groups are added to the view and to m_TestsDataList in the same order, which
                // keeps their indices aligned.
                TestGroupsDataList.Add(GroupTestsList);

                GroupTestData.GetGroupItems(ref m_TestsDataList);
            }

            testsList.SetData(TestGroupsDataList);
        }

        public void SetDoRunTestForAll()
        {
            if (m_TestsDataList == null)
            {
                return;
            }

            for (int i = 0; i < m_TestsDataList.Count; i++)
            {
                TestData TestItem = m_TestsDataList[i];
                // Copies each view item's checked state onto the matching entry, so the selection
                // must be set before this is called.
                TestItem.DoRunTest = testsList.IsItemChecked(i);
            }
        }

        public TestData GetTestDataByIndex(int index)
        {
            // An out-of-range index gives null. The list must already be built, because it is used
            // here without a null check.
            if (index < 0 || index >= m_TestsDataList.Count)
            {
                return null;
            }

            return m_TestsDataList[index];
        }

        public int GetNumberOfTestItems()
        {
            if (m_TestsDataList == null)
            {
                return 0;
            }

            return m_TestsDataList.Count;
        }

        public void SetTestInProgress(int index)
        {
            if (index < 0 || index >= m_TestsDataList.Count)
            {
                return;
            }

            // The same brush is passed for both color arguments; the three status methods differ
            // only in the color.
            testsList.SetChckeBoxColor(index, System.Windows.Media.Brushes.SteelBlue, System.Windows.Media.Brushes.SteelBlue);
        }

        public void SetTestPassed(int index)
        {
            if (index < 0 || index >= m_TestsDataList.Count)
            {
                return;
            }

            testsList.SetChckeBoxColor(index, System.Windows.Media.Brushes.LawnGreen, System.Windows.Media.Brushes.LawnGreen);
        }

        public void SetTestFailed(int index)
        {
            if (index < 0 || index >= m_TestsDataList.Count)
            {
                return;
            }

            testsList.SetChckeBoxColor(index, System.Windows.Media.Brushes.Red, System.Windows.Media.Brushes.Red);
        }

        public void ResetListItemsColor()
        {
            testsList.ResetAllColors();
        }

        public int GetActualNumberOfTests()
        {
            if (m_TestsDataList == null)
            {
                return 0;
            }

            int NumberOfActualTests = 0;

            for (int i = 0; i < m_TestsDataList.Count; i++)
            {
                // Group entries are skipped, so only leaf tests count. For example, a checked
                // group holding two checked tests gives 2, not 3.
                if (testsList.IsItemChecked(i) && !m_TestsDataList[i].IsGroup)
                {
                    NumberOfActualTests++;
                }
            }

            return NumberOfActualTests;
        }

        public int GetNumberOfUserTests()
        {
            if (m_TestsDataList == null)
            {
                return 0;
            }

            int NumberOfUserTests = 0;

            for (int i = 0; i < m_TestsDataList.Count; i++)
            {
                // The same count as GetActualNumberOfTests, further limited to tests whose type is
                // User.
                if (testsList.IsItemChecked(i) && !m_TestsDataList[i].IsGroup 
                    && m_TestsDataList[i].TestTypeDesc == TestData.TestType.User)
                {
                    NumberOfUserTests++;
                }
            }

            return NumberOfUserTests;
        }

        public int StandardTestTimeMillisec
        {
            get
            {
                return m_StandardTestTimeMillisec;
            }
        }

        public bool DoAllowClick
        {
            set
            {
                // Write-only; the value is passed straight to the tree view to allow or block
                // clicking on its items.
                testsList.DoAllowClick = value;
            }
        }
    }
}
