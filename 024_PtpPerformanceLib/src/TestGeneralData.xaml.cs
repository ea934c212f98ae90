/*
 * Edits motion start data for one to four axes, A to D, each laid out as a canvas of labelled text
 * boxes plus a jerk combo box. The axis-count combo drives which canvases are shown, and
 * GetStartPositionData and SetStartPositionData use the same count to decide how many canvases to
 * read or fill. Text boxes are matched to StartPositionData members by substrings of their names,
 * so the XAML names carry the mapping. A private flag starts true and turns false on later
 * axis-count changes or a key release handled by TBOX_KeyUp, and IsCanExit exposes it.
 */
using StatusesLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace PtpPerformanceLib
{
    /// <summary>
    /// Interaction logic for TestGeneralData.xaml
    /// </summary>
    public partial class TestGeneralData : UserControl
    {
        /// <summary>
        /// Starts true in the constructor and is cleared by TBOX_KeyUp and by every axis-count
        /// change after the first handled one; only the public setter sets it back to true.
        /// </summary>
        private bool m_IsCanExit;
        public bool IsCanExit
        {
            get
            {
                return (m_IsCanExit);
            }
            set
            {
                m_IsCanExit = value;
            }
        }


        /// <summary>
        /// True from construction until CBOX_NumberOfAxes_SelectionChanged first runs past its null
        /// check, so that first change, such as the one UserControl_Loaded causes, leaves
        /// m_IsCanExit untouched.
        /// </summary>
        private bool m_IsInitiating;

        public TestGeneralData()
        {
            // Set before InitializeComponent so any selection change raised while the XAML loads
            // already sees the initiating state.
            m_IsInitiating = true;
            InitializeComponent();
            m_IsCanExit = true;
            
            // Fill with the values only jerks
            InitSmoothCombo();
        }
        
        private void InitSmoothCombo()
        {
            // The combos get the positions of the jerk values, not the values themselves: a list
            // of three values yields items 0, 1 and 2, and the selected position later becomes
            // StartPositionData.Jerk.
            List<double> listJerkValues = GeneralServicesForTools.CynevexGeneralServices.GetJerkValuesList();            
            // On a null list the four combos keep whatever items the XAML gave them.
            if (listJerkValues == null) // No smooth value
            {
                return;
            }
            CBOX_Jerk_A.Items.Clear();
            CBOX_Jerk_B.Items.Clear();
            CBOX_Jerk_C.Items.Clear();
            CBOX_Jerk_D.Items.Clear();            
            
            for (int i = 0; i < listJerkValues.Count; i++)
            {
                CBOX_Jerk_A.Items.Add(i);
                CBOX_Jerk_B.Items.Add(i);
                CBOX_Jerk_C.Items.Add(i); 
                CBOX_Jerk_D.Items.Add(i);
            }
            
            CBOX_Jerk_A.SelectedIndex = 0;
            CBOX_Jerk_B.SelectedIndex = 0;
            CBOX_Jerk_C.SelectedIndex = 0;
            CBOX_Jerk_D.SelectedIndex = 0;            
        }

        private void CBOX_NumberOfAxes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns while CANVAS_AxisDStartPosition is still null, for example when the event
            // fires before InitializeComponent has assigned the named elements; returning here
            // also leaves m_IsInitiating true.
            if (CANVAS_AxisDStartPosition == null) return;
 
            // For problem with the Commisioning
            if (m_IsInitiating == false)
            {
                m_IsCanExit = false;
            }

            // All the axes are visible
            CANVAS_AxisAStartPosition.Visibility = Visibility.Visible;
            // Every axis is first made visible and then the ones past the selected count are
            // hidden, so raising the count shows axes hidden earlier. Hidden, unlike Collapsed,
            // keeps the space of a hidden axis in the layout.
            LABEL_AxisAStartPosition.Visibility = Visibility.Visible;
            BORDER_AxisAStartPosition.Visibility = Visibility.Visible;
            
            CANVAS_AxisBStartPosition.Visibility = Visibility.Visible;
            LABEL_AxisBStartPosition.Visibility = Visibility.Visible;
            BORDER_AxisBStartPosition.Visibility = Visibility.Visible;
            
            CANVAS_AxisCStartPosition.Visibility = Visibility.Visible;
            LABEL_AxisCStartPosition.Visibility = Visibility.Visible;
            BORDER_AxisCStartPosition.Visibility = Visibility.Visible;
            
            CANVAS_AxisDStartPosition.Visibility = Visibility.Visible;
            LABEL_AxisDStartPosition.Visibility = Visibility.Visible;
            BORDER_AxisDStartPosition.Visibility = Visibility.Visible;

            // SelectedIndex is zero-based, so index 1 means two axes: the checks below hide D and
            // C while A and B stay visible. An index of -1 gives zero and hides all four.
            int numberOfSelctedAxes = CBOX_NumberOfAxes.SelectedIndex + 1;
            if (numberOfSelctedAxes < 4)
            {
                CANVAS_AxisDStartPosition.Visibility = Visibility.Hidden;
                LABEL_AxisDStartPosition.Visibility = Visibility.Hidden;
                BORDER_AxisDStartPosition.Visibility = Visibility.Hidden;
            }
            if (numberOfSelctedAxes < 3)
            {
                CANVAS_AxisCStartPosition.Visibility = Visibility.Hidden;
                LABEL_AxisCStartPosition.Visibility = Visibility.Hidden;
                BORDER_AxisCStartPosition.Visibility = Visibility.Hidden;
            }
            if (numberOfSelctedAxes < 2)
            {
                CANVAS_AxisBStartPosition.Visibility = Visibility.Hidden;
                LABEL_AxisBStartPosition.Visibility = Visibility.Hidden;
                BORDER_AxisBStartPosition.Visibility = Visibility.Hidden;
            }
            if (numberOfSelctedAxes < 1)
            {
                CANVAS_AxisAStartPosition.Visibility = Visibility.Hidden;
                LABEL_AxisAStartPosition.Visibility = Visibility.Hidden;
                BORDER_AxisAStartPosition.Visibility = Visibility.Hidden;
            }

            
            // Only from here on do axis-count changes clear m_IsCanExit.
            m_IsInitiating = false;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // When nothing is selected yet, this selects one axis on load and triggers the first
            // SelectionChanged, which is the one m_IsInitiating lets through.
            if (CBOX_NumberOfAxes.SelectedIndex < 0)
            {
                CBOX_NumberOfAxes.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Reads the shown axes in order A to D into a list, one entry per axis within the selected
        /// count.
        /// </summary>
        public List<StartPositionData> GetStartPositionData()
        {
            List<StartPositionData> startEndPositionDataList = new List<StartPositionData>();

            int numberOfSelctedAxes = CBOX_NumberOfAxes.SelectedIndex + 1;

            // Axis A is added whatever the count, so a count of zero still yields one entry. An
            // entry is null when one of that axis's text boxes fails to parse, after the error
            // dialog has been shown; the null goes into the list like any other entry.
            StartPositionData SingleStartEndPositionData = GetSingleStartPositionData(CANVAS_AxisAStartPosition, "A");
            startEndPositionDataList.Add(SingleStartEndPositionData);
            if (numberOfSelctedAxes > 1)
            {
                SingleStartEndPositionData = GetSingleStartPositionData(CANVAS_AxisBStartPosition, "B");
                startEndPositionDataList.Add(SingleStartEndPositionData);
            }
            if (numberOfSelctedAxes > 2)
            {
                SingleStartEndPositionData = GetSingleStartPositionData(CANVAS_AxisCStartPosition, "C");
                startEndPositionDataList.Add(SingleStartEndPositionData);
            }
            if (numberOfSelctedAxes > 3)
            {
                SingleStartEndPositionData = GetSingleStartPositionData(CANVAS_AxisDStartPosition, "D");
                startEndPositionDataList.Add(SingleStartEndPositionData);
            }
            return (startEndPositionDataList);
        }

        /// <summary>
        /// Builds one StartPositionData from a canvas's children in their child order; the axis
        /// letter comes from the argument, not from the canvas.
        /// </summary>
        public StartPositionData GetSingleStartPositionData(Canvas parentCanves, string axis)
        {
            StartPositionData singleStartEndPositionData = new StartPositionData();
            singleStartEndPositionData.Axis = axis;

            // Holds the content of the most recent label seen, so the error message names the
            // label that precedes the bad text box in child order.
            string label = "";
            foreach (Control control in parentCanves.Children)
            {
                if (control is Label)
                {
                    label = (string)((Label)control).Content;
                }
                else if (control is TextBox)
                {
                    // An empty text box leaves that member at the value a new StartPositionData
                    // holds.
                    if (((TextBox)control).Text != "")
                    {
                        int outValue;
                        // int.TryParse accepts whole numbers with an optional sign and surrounding
                        // spaces, so "-3" passes while "12.5" or "abc" fail.
                        bool IsValid = int.TryParse(((TextBox)control).Text, out outValue);
                        if (IsValid == false)
                        {
                            SelneNia.ModalDialogHandler.Instance.ShowModalWindow(GeneralServicesForTools.MessBoxShowData.Instance.GetHeaderDescriptionByCode(43), 
                                GeneralServicesForTools.MessBoxShowData.Instance.GetDataDescriptionByCode(175) + " " + label, 
                                SelneNia.EDialogTheme.ERROR, "", "", false);
                            // Stops at the first bad field, so later fields of this canvas are
                            // neither read nor reported.
                            return (null);
                        }

                        // Names are tested in this order and the first match wins, so a box whose
                        // name holds both "StartPosition" and "Speed" fills only StartPosition; a
                        // text box matching none of the four is parsed but not stored.
                        if (control.Name.Contains("StartPosition"))
                        {
                            singleStartEndPositionData.StartPosition = outValue;
                        }
                        else if (control.Name.Contains("Acceleration"))
                        {
                            singleStartEndPositionData.Acceleration = outValue;
                        }
                        else if (control.Name.Contains("Deceleration"))
                        {
                            singleStartEndPositionData.Deceleration = outValue;
                        }
                        else if (control.Name.Contains("Speed"))
                        {
                            singleStartEndPositionData.Speed = outValue;
                        }
                    }
                }
                else if (control is ComboBox)
                {
                    // Stores the combo's index, which InitSmoothCombo made equal to the position
                    // in the jerk list; it is -1 when nothing is selected.
                    singleStartEndPositionData.Jerk = ((ComboBox)control).SelectedIndex;
                }
            }
            return (singleStartEndPositionData);
        }

        public void SetStartPositionData(List<StartPositionData> startPositionDataList)
        {
            if (startPositionDataList == null) return;

            int numberOfSelctedAxes = startPositionDataList.Count;
            // Setting the axis count first raises SelectionChanged, which shows the axes filled
            // below; once the initiating change has passed, this also clears m_IsCanExit. An empty
            // list sets the index to -1, hiding every axis and filling none.
            this.CBOX_NumberOfAxes.SelectedIndex = numberOfSelctedAxes - 1;

            // Entries past the fourth are ignored.
            if (numberOfSelctedAxes > 0)
            {
                SetSingleStartPositionData("A", startPositionDataList[0], CANVAS_AxisAStartPosition);
            }
            if (numberOfSelctedAxes > 1)
            {
                SetSingleStartPositionData("B", startPositionDataList[1], CANVAS_AxisBStartPosition);
            }
            if (numberOfSelctedAxes > 2)
            {
                SetSingleStartPositionData("C", startPositionDataList[2], CANVAS_AxisCStartPosition);
            }
            if (numberOfSelctedAxes > 3)
            {
                SetSingleStartPositionData("D", startPositionDataList[3], CANVAS_AxisDStartPosition);
            }
        }

        private void SetSingleStartPositionData(string axis, StartPositionData startPositionData, Canvas parentCanves)
        {
            // A null entry is skipped, leaving that canvas's previous values on screen.
            if (startPositionData == null) return;            
            // Writes the letter into the caller's object, overwriting its Axis.
            startPositionData.Axis = axis;   

            foreach (Control control in parentCanves.Children)
            {                
                if (control is TextBox)
                {
                    // Uses the same name substrings in the same order as
                    // GetSingleStartPositionData, so values written here read back into the same
                    // members; labels and other children are left as they are.
                    if (control.Name.Contains("StartPosition"))
                    {
                        ((TextBox)control).Text = startPositionData.StartPosition.ToString();
                    }
                    else if (control.Name.Contains("Acceleration"))
                    {
                        ((TextBox)control).Text = startPositionData.Acceleration.ToString();
                    }
                    else if (control.Name.Contains("Deceleration"))
                    {
                        ((TextBox)control).Text = startPositionData.Deceleration.ToString();
                    }
                    else if (control.Name.Contains("Speed"))
                    {
                        ((TextBox)control).Text = startPositionData.Speed.ToString();
                    }
                }
                else if (control is ComboBox)
                {
                    ((ComboBox)control).SelectedIndex = startPositionData.Jerk;
                }
            }
        }

        

        /// <summary>
        /// Any key release in a text box wired to this handler counts as an edit, including keys
        /// that change no text, such as arrows or Tab.
        /// </summary>
        private void TBOX_KeyUp(object sender, KeyEventArgs e)
        {
            m_IsCanExit = false;
        }

   }
}
