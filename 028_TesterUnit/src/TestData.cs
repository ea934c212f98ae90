/*
 * Holds one test, or a one-level group of tests, as read from XML, together with the script of
 * actions each test runs. FromXml decides the shape. A GroupName element turns the object into a
 * group, and later Test elements become child TestData objects. A Test element with no GroupName
 * before it fills this object itself through GetTestData. GetGroupItemsCheckBoxListData and
 * GetGroupItems flatten the object and its children, in that order, for the check-box list and for
 * callers building a test list.
 */
using System;
using System.Xml;
using System.Collections.Generic;

namespace TesterUnit
{
    public class TestData
    {
        /// <summary>
        /// Reading from XML sets None on both the group path and the test path.
        /// </summary>
        public enum TestStatuTypes
        {
            None,
            InProgress,
            Passed,
            Failed
        }

        public enum TestType
        {
            User,
            Automatic
        }

        /// <summary>
        /// Stays null until a GroupName element is read, so GroupItems returns null for a single
        /// test. AddGroupItem needs FromXml to have seen GroupName first.
        /// </summary>
        List<TestData> m_GroupItems;
        /// <summary>
        /// Created in the constructor and never replaced, so TestActions is never null; script
        /// actions are appended to it.
        /// </summary>
        List<TestSingleAction> m_TestActions;
        /// <summary>
        /// -1 means no estimate, and RunFunction then uses its default timeout.
        /// </summary>
        int m_TestEstimatedTimeMilliSec = -1;

        public TestData()
        {
            m_TestActions = new List<TestSingleAction>();
        }

        public void AddGroupItem(TestData subTest)
        {
            m_GroupItems.Add(subTest);
        }

        public void AddTestSingleAction(TestSingleAction testSingleAction)
        {
            m_TestActions.Add(testSingleAction);
        }

        public string TestName { get; set; }

        public TestStatuTypes TestStatus { get; set; }
        public bool DoRunTest { get; set; }
        public bool IsGroup { get; set; }

        public TestType TestTypeDesc { get; set; }

        public string UserInstruction { get; set; }

        /// <summary>
        /// Critical tests are shown disabled in the check-box list, so they stay checked.
        /// </summary>
        public bool IsCritical { get; set; }

        public string TestImageFile { get; set; }

        public string TestWarningText { get; set; }

        public bool IsTBD { get; set; }


        public List<TestData> GroupItems
        {
            get
            {
                return m_GroupItems;
            }
        }

        public List<TestSingleAction> TestActions
        {
            get
            {
                return m_TestActions;
            }
        }

        public int TestEstimatedTimeMilliSec
        {
            get
            {
                return m_TestEstimatedTimeMilliSec;
            }
        }


        /// <summary>
        /// Returns this test first and then, for a group, each child in order. Every item is
        /// checked, and items for critical tests are disabled. A TBD test shows in olive and a TBD
        /// child in yellow; all others show in black.
        /// </summary>
        public List<SelneNia.CheckboxTreeViewControl.CheckboxTreeViewItem> GetGroupItemsCheckBoxListData()
        {
            List<SelneNia.CheckboxTreeViewControl.CheckboxTreeViewItem> items = new List<SelneNia.CheckboxTreeViewControl.CheckboxTreeViewItem>();

            SelneNia.CheckboxTreeViewControl.CheckboxTreeViewItem item = new SelneNia.CheckboxTreeViewControl.CheckboxTreeViewItem();
            item.Text = TestName;
            item.IsChecked = true;
            item.IsEnabled = !IsCritical;
            if (IsTBD)
            {
                item.ForegroundColor = System.Windows.Media.Brushes.Olive;
            }
            else
            {
                item.ForegroundColor = System.Windows.Media.Brushes.Black;
            }
            items.Add(item);

            if (IsGroup)
            {
            

            foreach (TestData test in m_GroupItems)
            {
                item = new SelneNia.CheckboxTreeViewControl.CheckboxTreeViewItem();
                item.Text = test.TestName;
                item.IsChecked = true;
                item.IsEnabled = !test.IsCritical;
                if (test.IsTBD)
                {
                    item.ForegroundColor = System.Windows.Media.Brushes.Yellow;
                }
                else
                {
                    item.ForegroundColor = System.Windows.Media.Brushes.Black;
                }
                items.Add(item);
            }
            }

            return items;
        }

        /// <summary>
        /// Appends this test and then, for a group, its direct children. Children are filled by
        /// GetTestData, which always sets IsGroup false, so no child is expanded further.
        /// </summary>
        public void GetGroupItems(ref List<TestData> testsDataList)
        {
            testsDataList.Add(this);
            if (IsGroup)
            {
            
            foreach (TestData test in m_GroupItems)
            {
                testsDataList.Add(test);
            }
            }
        }


        /// <summary>
        /// Reads child elements in order, so GroupName must come before the Test elements for them
        /// to become group items. Without a group, a second Test element overwrites the name and
        /// adds its actions to the same list.
        /// </summary>
        public void FromXml(XmlNode node)
        {

            foreach (System.Xml.XmlNode innerNode in node.ChildNodes)
            {
                if (innerNode.Name == "GroupName")
                {
                    IsGroup = true;
                    TestName = innerNode.InnerText;
                    TestStatus = TestStatuTypes.None;
                    DoRunTest = false;
                    // A group header itself is marked Automatic and not yet selected to run.
                    TestTypeDesc = TestType.Automatic;
                    
                    m_GroupItems = new List<TestData>();
                }
                else if (innerNode.Name == "Test")
                {
                    if (IsGroup)
                    {
                        TestData test = new TestData();
                        test.GetTestData(innerNode);
                        m_GroupItems.Add(test);
                    }
                    else
                    {
                        GetTestData(innerNode);
                        
                    }
                }
            }
        }

        void GetTestData(System.Xml.XmlNode testNode)
        {
            // The first child's text is a fallback name, and a Name element anywhere in the node
            // replaces it. Elements with any other name are ignored.
            TestName = testNode.ChildNodes[0].InnerText;
            TestStatus = TestStatuTypes.None;
            DoRunTest = false;
            IsGroup = false;
            foreach(XmlNode inNode in testNode.ChildNodes)
            {
                if (inNode.Name == "Name")
                {
                    TestName = inNode.InnerText;
                }
                else if (inNode.Name == "TestType")
                {
                    // Enum.Parse is case-sensitive and throws on any text other than User or
                    // Automatic.
                    TestTypeDesc = (TestType)Enum.Parse(typeof(TestType), inNode.InnerText);
                }
                else if (inNode.Name == "InstructionForUser")
                {
                    UserInstruction = inNode.InnerText;
                }
                else if (inNode.Name == "TestScript")
                {
                    ReadTestScriptFromXml(inNode);
                }
                else if (inNode.Name == "TestEstimatedTimeMilliSec")
                {
                    // An unparsable value sets the field to -1, meaning no per-test estimate.
                    if (!int.TryParse(inNode.InnerText, out m_TestEstimatedTimeMilliSec))
                    {
                        m_TestEstimatedTimeMilliSec = -1;
                    }
                }
                else if (inNode.Name == "IsCritical")
                {
                    // Only the exact texts "True" and "False" change the flag; any other text
                    // leaves the previous value.
                    if (inNode.InnerText == "True")
                    {
                        IsCritical = true;
                    }
                    else if (inNode.InnerText == "False")
                    {
                        IsCritical = false;
                    }
                }
                else if (inNode.Name == "TestImageFile")
                {
                    TestImageFile = inNode.InnerText;
                }
                else if (inNode.Name == "TestWarningText")
                {
                    TestWarningText = inNode.InnerText;
                }
                else if (inNode.Name == "IsTBD")
                {
                    if (inNode.InnerText == "True")
                    {
                        IsTBD = true;
                    }
                    else if (inNode.InnerText == "False")
                    {
                        IsTBD = false;
                    }
                }
            }
        }

        /// <summary>
        /// Each child node of TestScript becomes one action, in document order, appended after any
        /// actions already read.
        /// </summary>
        void ReadTestScriptFromXml(XmlNode scriptNode)
        {
            foreach (XmlNode inNode in scriptNode.ChildNodes)
            {
                TestSingleAction action = new TestSingleAction();
                action.FromXml(inNode);
                m_TestActions.Add(action);
            }
        
        }
    }
}
