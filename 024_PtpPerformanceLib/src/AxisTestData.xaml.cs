/*
 * Keeps an editable list of named point-to-point motions and mirrors the selected one into the
 * form controls. Each motion is held twice: in a name-keyed dictionary used to reject duplicate
 * names, and as a list item whose Description is MotionData.ToString(). That Description is what
 * the ListView shows and what MotionData.FromString parses back when a row is selected or the list
 * is exported. Add, Update and Remove change both stores together and then set a selection, which
 * refills the form through SelectionChanged. StartPositionData separately reads and writes one
 * axis start position as XML child elements.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using GeneralServices;
using GeneralServicesWithCommunication;
using GeneralServicesForTools;
using UIDataControls = UIDataControlsInteractionWithController;
using System.Collections.ObjectModel;
using SelneNia;

namespace PtpPerformanceLib
{
    /// <summary>
    /// Interaction logic for AxisTestData.xaml
    /// </summary>
    public partial class AxisTestData : UserControl
    {
        /// <summary>
        /// Starts true in the constructor. TBOX_KeyUp clears it on any key release in a text box,
        /// marking typed but unapplied edits.
        /// </summary>
        public bool IsCanExit { get; set; }
        /// <summary>
        /// Used to detect duplicate names. Add, Update, Remove and SetTestAxisDataList keep it in
        /// step with the list items, so both always hold the same set of names.
        /// </summary>
        private Dictionary<string, MotionData> m_MotionNameToTestAxisData;

        #region ListView section


        /// <summary>
        /// Backing store the ListView is bound to; row order here is the order GetTestAxisDataList
        /// returns.
        /// </summary>
        private ObservableCollection<AxisTestDataListItem> m_AxisTestDataListItemList;
        public ObservableCollection<AxisTestDataListItem> AxisTestDataListItemList
        {
            get { return m_AxisTestDataListItemList; }
            set { m_AxisTestDataListItemList = value; }
        }

        #endregion


        public AxisTestData()
        {
            // Must run first because it creates the named controls that the lines below use.
            InitializeComponent();

            IsCanExit = true;

            m_MotionNameToTestAxisData = new Dictionary<string, MotionData>();

            AxisTestDataListItemList = new ObservableCollection<AxisTestDataListItem>();
            // Binding to an observable collection lets later Add and RemoveAt calls appear in the
            // ListView without rebinding.
            LBOX_AxisTestData.ItemsSource = AxisTestDataListItemList;

            InitSmoothCombo();
            InitAxisCombo();
        }

        private void InitAxisCombo()
        {
            int numberOfAxes = 0;
            if (GeneralServicesForTools.ControllerIdentityContainer.Instance.NumberOfAxes > 0)
            {
                numberOfAxes = GeneralServicesForTools.ControllerIdentityContainer.Instance.NumberOfAxes;
            }

            // The combo holds one letter per controller axis, or A to D when the count is unknown.
            // SelectionChanged finds a stored axis with IndexOf on these strings, so any other
            // axis value selects index -1.
            for (char axis = 'A'; axis < 'A' + (numberOfAxes > 0 ? numberOfAxes : 4); ++axis)
            {
                CBOX_Axis.Items.Add(axis.ToString());
            }

            CBOX_Axis.SelectedIndex = 0;
        }

        /// <summary>
        /// Fills the jerk combo with the indices 0..n-1 of the jerk list rather than the jerk
        /// values themselves, so a motion's Jerk is stored as a list position.
        /// </summary>
        private void InitSmoothCombo()
        {
            List<double> jerkValuesList = CynevexGeneralServices.GetJerkValuesList();
            // With no list the combo stays empty, its SelectedIndex stays -1, and every motion
            // then reads Jerk as -1.
            if (jerkValuesList == null)
            {
                return;
            }

            CBOX_Jerk.Items.Clear();
            for (int i = 0; i < jerkValuesList.Count; ++i)
            {
                CBOX_Jerk.Items.Add(i);
            }

            CBOX_Jerk.SelectedIndex = 0;
        }


        /// <summary>
        /// Shared handler for every text box. It clears IsCanExit unless IsListSelectionChanged is
        /// true, in which case the form still counts as exitable.
        /// </summary>
        private void TBOX_KeyUp(object sender, KeyEventArgs e)
        {
            IsCanExit = false;
            if (IsListSelectionChanged == true)
            {
                IsCanExit = true;
            }            
        }
 
        private bool IsListSelectionChanged { get; set; }



        #region button clicks

        private void BTN_Add_Click(object sender, RoutedEventArgs e)
        {
            MotionData testAxisData = new MotionData();

            testAxisData.Name = TBOX_Name.Text;
            // Checked before anything is built because Dictionary.Add throws on an existing key.
            // An empty name is accepted, but only once.
            if (m_MotionNameToTestAxisData.ContainsKey(testAxisData.Name) == true)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(43),
                                                            MessBoxShowData.Instance.GetDataDescriptionByCode(165) , SelneNia.EDialogTheme.ERROR);
                return;
            }


            // Fills the remaining fields from the controls; the name was already set above.
            UpdateAxisTestDataFromControls(ref testAxisData);
            if (testAxisData == null)
            {
                return;
            }

            m_MotionNameToTestAxisData.Add(testAxisData.Name, testAxisData);

            AxisTestDataListItem listItem = new AxisTestDataListItem();
            listItem.Name = testAxisData.Name;
            listItem.Description = testAxisData.ToString();
            AxisTestDataListItemList.Add(listItem);

            LBOX_AxisTestData.ItemsSource = AxisTestDataListItemList;

            // Selecting the new last row raises SelectionChanged, which reloads the form from the
            // just-stored Description string.
            LBOX_AxisTestData.SelectedIndex = LBOX_AxisTestData.Items.Count - 1;
        }

        /// <summary>
        /// Reads the controls in order. A bad number is reported to the user and throws; any
        /// exception is swallowed and testAxisData is set to null.
        /// </summary>
        private void UpdateAxisTestDataFromControls(ref MotionData testAxisData)
        {
            try
            {
                // With no axis selected, SelectedItem is null and this line throws, so no field
                // below is read.
                testAxisData.Axis                        =                                               CBOX_Axis.SelectedItem.ToString();
                testAxisData.RelativeDistanceToMove      = UIDataControls.Services.GetIntNumber(       TBOX_RelativeDistanceToMove.Text, "Relative distance to move");
                testAxisData.Velocity                    = UIDataControls.Services.GetIntNumber(                       TBOX_Velocity.Text, "Velocity");
                testAxisData.Acceleration                = UIDataControls.Services.GetIntNumber(                   TBOX_Acceleration.Text, "Acceleration");
                testAxisData.Deceleration                = UIDataControls.Services.GetIntNumber(                   TBOX_Deceleration.Text, "Deceleration");
                // Stores the combo position, matching how InitSmoothCombo filled it.
                testAxisData.Jerk                        =                                                 CBOX_Jerk.SelectedIndex;
                testAxisData.TargetTolerance             = UIDataControls.Services.GetIntNumber(            TBOX_TargetTolerance.Text, "Target tolerance");
                testAxisData.TargetTime                  = UIDataControls.Services.GetDoubleNumber(              TBOX_TargetTime.Text, "Target time");
                testAxisData.MaximalAllowedMotionTime    = UIDataControls.Services.GetDoubleNumber(TBOX_MaximalAllowedAotionTime.Text, "Maximal allowed motion time");
                testAxisData.NumberOfRepetitions         = UIDataControls.Services.GetIntNumber(         TBOX_NumberOfRepetitions.Text, "Number of repetitions");
                testAxisData.WaitTimeBetweenRepetitions  = UIDataControls.Services.GetIntNumber(  TBOX_WaitTimeBetweenRepetitions.Text, "Wait time between repetitions");                                                            
            }
            catch
            {
                testAxisData = null;
            }
        }

        private void LBOX_AxisTestData_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LBOX_AxisTestData.SelectedIndex < 0)
            {
                return;
            }

            AxisTestDataListItem axisTestDataListItem = LBOX_AxisTestData.SelectedItem as AxisTestDataListItem;
            if (axisTestDataListItem == null)
            {
                return;
            }

            // The form is rebuilt from the Description string, not from the dictionary, so
            // whatever ToString leaves out is not restored. A string FromString cannot parse
            // leaves the form unchanged.
            MotionData testAxisData = MotionData.FromString(axisTestDataListItem.Description);
            if (testAxisData == null)
            {
                return;
            }

            // The name is restored from the row itself.
            testAxisData.Name = axisTestDataListItem.Name;

            TBOX_Name.Text                               = testAxisData.Name;
            // IndexOf returns -1 for an axis not in the combo, which clears the axis selection.
            CBOX_Axis.SelectedIndex                      = CBOX_Axis.Items.IndexOf(testAxisData.Axis);
            TBOX_RelativeDistanceToMove.Text             = testAxisData.RelativeDistanceToMove.ToString();
            TBOX_Velocity.Text                           = testAxisData.Velocity.ToString();
            TBOX_Acceleration.Text                       = testAxisData.Acceleration.ToString();
            TBOX_Deceleration.Text                       = testAxisData.Deceleration.ToString();
            CBOX_Jerk.SelectedIndex                      = testAxisData.Jerk;
            TBOX_TargetTolerance.Text                    = testAxisData.TargetTolerance.ToString();
            TBOX_TargetTime.Text                         = testAxisData.TargetTime.ToString();
            TBOX_MaximalAllowedAotionTime.Text           = testAxisData.MaximalAllowedMotionTime.ToString();
            TBOX_NumberOfRepetitions.Text                = testAxisData.NumberOfRepetitions.ToString();
            TBOX_WaitTimeBetweenRepetitions.Text         = testAxisData.WaitTimeBetweenRepetitions.ToString();
        }

        private void BTN_Update_Click(object sender, RoutedEventArgs e)
        {
            if (LBOX_AxisTestData.SelectedIndex < 0)
            {
                return;
            }

            int selectedIndex = LBOX_AxisTestData.SelectedIndex;

            string newMotionName = TBOX_Name.Text;
            // Rejects only a rename onto another motion's name. Keeping the same name, for example
            // "M1" updated as "M1", passes even though the key already exists.
            if (AxisTestDataListItemList[selectedIndex].Name != newMotionName && m_MotionNameToTestAxisData.ContainsKey(newMotionName) == true)
            {
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(43),
                                                            MessBoxShowData.Instance.GetDataDescriptionByCode(165) , SelneNia.EDialogTheme.ERROR);
                return;
            }

            MotionData testAxisData = new MotionData();

            UpdateAxisTestDataFromControls(ref testAxisData);
            if (testAxisData == null)
            {
                return;
            }
            testAxisData.Name = newMotionName;

            // Removing the old key before setting the new one handles both a rename and an
            // unchanged name. With "M1" renamed to "M2", "M1" is dropped and "M2" added; with an
            // unchanged name, the entry is removed and then put back.
            m_MotionNameToTestAxisData.Remove(AxisTestDataListItemList[selectedIndex].Name);
            m_MotionNameToTestAxisData[newMotionName] = testAxisData;
 
            AxisTestDataListItemList[selectedIndex].Name = newMotionName;
            // The list item has no change notification, so editing its properties alone does not
            // refresh the displayed row.
            AxisTestDataListItemList[selectedIndex].Description = testAxisData.ToString();

            // Detaching and reattaching ItemsSource makes the ListView re-read every row's Name
            // and Description. This also drops the selection, hence the reselect below.
            LBOX_AxisTestData.ItemsSource = null;
            LBOX_AxisTestData.ItemsSource = AxisTestDataListItemList;

            // Reselecting raises SelectionChanged, which reloads the form from the new
            // Description.
            LBOX_AxisTestData.SelectedIndex = selectedIndex;
        }

        private void BTN_Remove_Click(object sender, RoutedEventArgs e)
        {
            if (LBOX_AxisTestData.SelectedIndex < 0)
            {
                return;
            }

            int selectedIndex = LBOX_AxisTestData.SelectedIndex;

            AxisTestDataListItem axisTestDataListItem = AxisTestDataListItemList[selectedIndex];

            // Both stores lose the entry, keeping the dictionary and the list in step.
            m_MotionNameToTestAxisData.Remove(axisTestDataListItem.Name);

            AxisTestDataListItemList.RemoveAt(LBOX_AxisTestData.SelectedIndex);

            LBOX_AxisTestData.ItemsSource = AxisTestDataListItemList;

            // Keeps the selection at the same position, or moves it to the new last row. For
            // example, removing index 2 of 3 leaves 2 rows, and 2 > 1 selects index 1. Removing
            // the only row selects -1.
            if (selectedIndex > LBOX_AxisTestData.Items.Count - 1)
            {
                LBOX_AxisTestData.SelectedIndex = LBOX_AxisTestData.Items.Count - 1;
            }
            else
            {
                LBOX_AxisTestData.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Builds fresh MotionData objects by parsing each row's Description, in list order. Rows
        /// that FromString cannot parse are skipped, so the result can be shorter than the list.
        /// </summary>
        public List<MotionData> GetTestAxisDataList()
        {
            List<MotionData> testAxisDataList = new List<MotionData>();

            foreach (AxisTestDataListItem testAxisDataListItem in AxisTestDataListItemList)
            {
                MotionData testAxisData = MotionData.FromString(testAxisDataListItem.Description);
                if (testAxisData != null)
                {
                    testAxisData.Name = testAxisDataListItem.Name;
                    testAxisDataList.Add(testAxisData);
                }
            }

            return testAxisDataList;
        }

        /// <summary>
        /// Replaces both stores with the given motions, clearing them first. A null list throws on
        /// the foreach, and two motions with the same Name make Dictionary.Add throw partway
        /// through. The dictionary keeps the passed objects while the rows keep their ToString
        /// text.
        /// </summary>
        public void SetTestAxisDataList(List<MotionData> motionDataList)
        {
            AxisTestDataListItemList.Clear();
            m_MotionNameToTestAxisData.Clear();

            AxisTestDataListItem listItem;

            foreach (MotionData motionData in motionDataList)
            {
                listItem = new AxisTestDataListItem();
                listItem.Name = motionData.Name;
                listItem.Description = motionData.ToString();
                AxisTestDataListItemList.Add(listItem);
                m_MotionNameToTestAxisData.Add(motionData.Name, motionData);
            }

            LBOX_AxisTestData.ItemsSource = AxisTestDataListItemList;
            LBOX_AxisTestData.SelectedIndex = 0;
        }
        #endregion

        #region ListView Auxiliary Class

        /// <summary>
        /// Plain row model shown by the ListView's Name and Description columns. It raises no
        /// change notifications, which is why Update rebinds the ItemsSource.
        /// </summary>
        public class AxisTestDataListItem
        {
            public string Name { get; set; }
            public string Description { get; set; }
        }

        #endregion
    }


    /// <summary>
    /// One axis start position. ReadFromFile reads the same child element names that WriteToFile
    /// writes.
    /// </summary>
    public class StartPositionData
    {
        public int StartPosition;
        public int Acceleration;
        public int Deceleration;
        public int Speed;
        public int Jerk;
        public string Axis;

        /// <summary>
        /// Matches child elements by name, so their order does not matter. Axis is copied as text,
        /// and every other child must parse as an int.
        /// </summary>
        public void ReadFromFile(XmlElement xmlElement)
        {
            int statusValue = 0;
            bool convertResult;

            foreach (XmlElement xmlElem in xmlElement.ChildNodes)
            {
                if (xmlElem.Name == "Axis")
                {
                    Axis = xmlElem.InnerText;
                }
                else
                {
                    convertResult =  int.TryParse(xmlElem.InnerText, out statusValue);
                    if (!convertResult)
                    {
                        // The first non-integer child stops reading. Fields set before it keep
                        // their new values, and later ones keep their old values. For example,
                        // "<Speed>x</Speed>" ahead of "<Jerk>" leaves Jerk unchanged. An unknown
                        // element name with integer text is parsed and then ignored.
                        return;
                    }

                    if (xmlElem.Name == "StartPosition")
                    {
                        StartPosition = statusValue;
                    }
                    else if (xmlElem.Name == "Acceleration")
                    {
                        Acceleration = statusValue;
                    }
                    else if (xmlElem.Name == "Deceleration")
                    {
                        Deceleration = statusValue;
                    }
                    else if (xmlElem.Name == "Speed")
                    {
                        Speed = statusValue;
                    }
                    else if (xmlElem.Name == "Jerk")
                    {
                        Jerk = statusValue;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one StartPositionData element with six children in a fixed order. Whitespace
        /// calls indent the children four tabs and the element itself three tabs, so the output is
        /// meant to sit inside an enclosing element written by the caller.
        /// </summary>
        public void WriteToFile(XmlTextWriter textWriter)
        {
            textWriter.WriteWhitespace("\r\n\t\t\t");
            textWriter.WriteStartElement("StartPositionData");
            
            textWriter.WriteWhitespace("\r\n\t\t\t\t");
            textWriter.WriteStartElement("StartPosition");
            textWriter.WriteString(StartPosition.ToString());
            textWriter.WriteEndElement();
            
            textWriter.WriteWhitespace("\r\n\t\t\t\t");
            textWriter.WriteStartElement("Acceleration");
            textWriter.WriteString(Acceleration.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t\t\t");
            textWriter.WriteStartElement("Deceleration");
            textWriter.WriteString(Deceleration.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t\t\t");
            textWriter.WriteStartElement("Speed");
            textWriter.WriteString(Speed.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t\t\t");
            textWriter.WriteStartElement("Jerk");
            textWriter.WriteString(Jerk.ToString());
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t\t\t");
            textWriter.WriteStartElement("Axis");
            // A null Axis writes nothing, giving an empty Axis element that ReadFromFile reads
            // back as an empty string.
            textWriter.WriteString(Axis);
            textWriter.WriteEndElement();

            textWriter.WriteWhitespace("\r\n\t\t\t\t");
            // The two whitespace calls put the closing tag on its own line at the element's
            // three-tab indent.
            textWriter.WriteWhitespace("\r\n\t\t\t");
            textWriter.WriteEndElement();
        }
    }
}
