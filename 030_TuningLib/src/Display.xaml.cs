/*
 * Loads a per-tool XML recording template into the labels of this control, a RcordingDataContainer
 * and a list of chart descriptions. When the user opts in to the predefined display, it hands that
 * data to event subscribers. Initiate drives the work through InitDataFromFile, which calls
 * GetRecordingData for the trigger and timing values and then parses each Chart node. The host
 * should set BaseToolName, Axis and TriggerValueSource first, because the file name, the settings
 * key, the CAN codes and the trigger value depend on them. GetDisplayData re-runs Initiate on the
 * dispatcher thread, so every call rebuilds m_DisplayData and ChartDataList from the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using SelneNia;
using GeneralServicesForTools;
using DataRecordingLibrary;
using Charter;

namespace TuningLib
{
    /// <summary>
    /// Interaction logic for Display.xaml
    /// </summary>
    public partial class Display : UserControl
    {
        //------------------------------
        //       Members
        //------------------------------
        private string  m_BaseToolName;
        /// <summary>
        /// Raised only when the check box is clicked on. Its arguments call GetDisplayData, which
        /// reloads the template before the event fires.
        /// </summary>
        public event RecordingDataEvent RecordingDataSetEvent;
        /// <summary>
        /// Raised when the check box is clicked off, so the host can stop the predefined recording.
        /// </summary>
        public event SimpleEvent StopRecordingEvent;
        /// <summary>
        /// Replaced by a new instance on every InitDataFromFile call and returned by
        /// GetDisplayData. If the template file is missing, it stays a fresh, unfilled container.
        /// </summary>
        private RcordingDataContainer m_DisplayData;  

        /// <summary>
        /// The integer values of these members are what GetTriggerType stores in
        /// m_DisplayData.TriggerType.
        /// </summary>
        private enum TriggerType
        {
            None = 0,
            GreaterThan = 1,
            EqualTo = 2,
            NotEqualTo = 3,
            SmallerThan = 4,
            RisingEdge = 5,
            FallingEdge = 6,
            ManuallyForced = 7
        }


        //-------------------------------
        //     Constructor
        //-------------------------------
        public Display()
        {
            InitializeComponent();
        }


        //-------------------------------
        //      Properties
        //-------------------------------
        public bool UsePredefinedDataDisplaySetting
        {
            // IsChecked is a nullable bool, so an indeterminate state counts as false.
            get
            {
                return this.CHECK_UsePredefinedDataDisplaySetting.IsChecked == true;
            }

            set
            {
                // Setting IsChecked from code does not raise Click. Canvas visibility, the stored
                // setting and the events are therefore not updated here.
                CHECK_UsePredefinedDataDisplaySetting.IsChecked = value;
            }
        }


        //---------------------------------
        //     Event handaling routines
        //----------------------------------
        private void CHECK_UsePredefinedDataDisplaySetting_Click(object sender, RoutedEventArgs e)
        {
            // The canvas with the template description is shown only while the predefined setting
            // is in use.
            if (this.CHECK_UsePredefinedDataDisplaySetting.IsChecked == true)
                CANVAS_Main.Visibility = Visibility.Visible;
            else
                CANVAS_Main.Visibility = Visibility.Hidden;

            // Store current UseUsePredefinedDataDisplaySetting
            SettingsHandler.Instance.SetSettingsData("Tuning_" + this.BaseToolName + "_Display_UsePredefinedDataDisplaySetting", this.CHECK_UsePredefinedDataDisplaySetting.IsChecked.ToString());

            // Checking hands the predefined recording to the host's graph viewer; unchecking stops it.
            if (this.CHECK_UsePredefinedDataDisplaySetting.IsChecked == true)
            {
                // The setting must be stored before this call. GetDisplayData runs Initiate, which
                // reloads the check box from the stored value, and an older value would uncheck it
                // again.
                if (RecordingDataSetEvent != null)
                    RecordingDataSetEvent(this, new RecordingDataEvent_Args(GetDisplayData(), ChartDataList, ChartsOrder));
            }
            else if (StopRecordingEvent != null)
                StopRecordingEvent(this, new SimpleEvent_EventArgs());
        }




        //---------------------------------
        //     Public methods
        //---------------------------------
        public void Initiate()
        {
            // Rebuilds m_DisplayData and ChartDataList from the template, so data from a previous
            // call is dropped.
            InitDataFromFile();
            // The chart order is reset to Matrix on every call, overwriting any value the host
            // assigned.
            ChartsOrder = ChartListPropertiesHandler.ChartsOrder.Matrix;

            string usePredefinedDataDisplaySetting="";

            // Load previous UseUsePredefinedDataDisplaySetting
            try
            {
                // The key includes BaseToolName, so each tool keeps its own on/off state.
                usePredefinedDataDisplaySetting = SettingsHandler.Instance.GetSettingsData("Tuning_" + this.BaseToolName + "_Display_UsePredefinedDataDisplaySetting");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
                // This text is not a boolean, so TryParse below fails and a missing tag leaves the
                // box unchecked.
                usePredefinedDataDisplaySetting = "CurrentControl";
            }

            bool ok = false;

            // Accepts "True" or "False" in any case, as written by the Click handler's ToString().
            // Any other text yields false.
            bool.TryParse(usePredefinedDataDisplaySetting, out ok);

            CHECK_UsePredefinedDataDisplaySetting.IsChecked = ok;
 

            // Keeps the canvas visibility in step with the restored check box state.
            if (this.CHECK_UsePredefinedDataDisplaySetting.IsChecked == true)
                CANVAS_Main.Visibility = Visibility.Visible;
            else
                CANVAS_Main.Visibility = Visibility.Hidden;
        }




        //--------------------------------
        //        Private routines
        //--------------------------------
        private void GetRecordingData(ref CynevexXmlHandler cynevexXmlHandler)
        {

            // Shows each RecordingData value as raw text in its label and then parses it into
            // m_DisplayData. Where TryParse fails, the out field is set to 0.
            LABLE_PariodDescrption.Content = cynevexXmlHandler.ReadTextNode("TuningDisplay/RecordingData/Period");
            double.TryParse((string)LABLE_PariodDescrption.Content, out m_DisplayData.Period);
            
            LABLE_PariodDescrptionUnits.Content = cynevexXmlHandler.ReadTextNode("TuningDisplay/RecordingData/PeriodUnits");
            m_DisplayData.PeriodUnits = (string)LABLE_PariodDescrptionUnits.Content;

            LABLE_GapDescription.Content = cynevexXmlHandler.ReadTextNode("TuningDisplay/RecordingData/Gap");
            double.TryParse((string)LABLE_GapDescription.Content, out m_DisplayData.Gap);
            // Scales Gap by 1000 divided by the loop sample rate. For example, Gap 4 at rate 20000
            // becomes 0.2. GetLengthAndGap applies the inverse.
            m_DisplayData.Gap *= 1000.0 / ControllerIdentityContainer.Instance.CurrentLoopSampleRate;

            LABLE_SourceDescription.Content = cynevexXmlHandler.ReadTextNode("TuningDisplay/RecordingData/TriggerSource");
            // An unknown mnemonic gives a trigger source of 0 (see GetCanCodeOfParameter).
            int canCode = GetCanCodeOfParameter((string)LABLE_SourceDescription.Content);
            m_DisplayData.TriggerSource = canCode;

            
            LABLE_TypeDescription.Content = cynevexXmlHandler.ReadTextNode("TuningDisplay/RecordingData/TriggerType");
            // Text that matches no known trigger name maps to None (0).
            m_DisplayData.TriggerType = GetTriggerType((string)LABLE_TypeDescription.Content);


            LABLE_MaskDescription.Content = cynevexXmlHandler.ReadTextNode("TuningDisplay/RecordingData/TriggerMask");
            // Unlike the other fields, a mask that cannot be parsed becomes -1 instead of 0.
            bool success = Int32.TryParse((string)LABLE_MaskDescription.Content, out m_DisplayData.TriggerMask);
            if (success == false)
                m_DisplayData.TriggerMask = -1;


            LABLE_ValueDescription.Content = cynevexXmlHandler.ReadTextNode("TuningDisplay/RecordingData/TriggerValue");
            int trigerValue;
            Int32.TryParse((string)LABLE_ValueDescription.Content, out trigerValue);

            int triggerValueSource;
            // The template value is a percentage of the number typed into the host's
            // TriggerValueSource box. Integer division truncates: 25% of 1000 gives 250, and 33%
            // of 10 gives 330 / 100 = 3. An unparsable text on either side contributes 0.
            Int32.TryParse(TriggerValueSource.Text, out triggerValueSource);

            // convert from % to ticks
            m_DisplayData.TriggerValue = trigerValue * triggerValueSource / 100;


            LABLE_PositionDescription.Content = cynevexXmlHandler.ReadTextNode("TuningDisplay/RecordingData/TriggerPosition");
            // A position that cannot be parsed stays 0.
            Int32.TryParse((string)LABLE_PositionDescription.Content, out m_DisplayData.TriggerPosition);
        }


        /// <summary>
        /// Reads "PcSuiteData\\Tuning_&lt;BaseToolName&gt;_Display_Template.xml" relative to the
        /// working directory. Any exception during parsing shows an error dialog and leaves the
        /// data filled only up to the point of failure.
        /// </summary>
        private void InitDataFromFile()
        {

            try
            {
                // Build file path and ensure existence
                 m_DisplayData = new RcordingDataContainer();
                 // Two lists are built: this property and m_DisplayData.ChartDataList. Each parsed
                 // ChartData is added to both.
                 ChartDataList = new List<ChartData>();
                 string fileName = "PcSuiteData\\Tuning_" + this.BaseToolName + "_Display_Template.xml";

                 // Without a template, the fresh container and empty list are kept, and the labels
                 // keep their previous content.
                 if (File.Exists(fileName) == false)
                     return;
                 m_DisplayData.TemplateFilePath = fileName;








                // Init XML  handler
                CynevexXmlHandler cynevexXmlHandler = new CynevexXmlHandler(fileName);

                //--------------------------------
                //   Get general Display data
                //---------------------------------
                GetRecordingData(ref  cynevexXmlHandler);



                //--------------------------------
                //   Get chart data 
                //---------------------------------
                System.Xml.XmlNodeList chartsNodeList = cynevexXmlHandler.GetXmlNodeByName("TuningDisplay/Chart");
                // Gets one CAN code per chart line across all charts, in document order.
                // Duplicates are kept, and unknown mnemonics add 0.
                m_DisplayData.RecordingParameters = new List<int>();
                m_DisplayData.ChartDataList = new List<ChartData>();

                // Each Chart node produces one ChartData and one description string.
                for (int i = 0; i < chartsNodeList.Count; i++)
                {
                    // Get i-th chart node
                    System.Xml.XmlNode chartNode = chartsNodeList.Item(i);

                    // Iterate over all chart properties
                    string contentString = "";
                    ChartData chartData = new ChartData();
                    foreach (System.Xml.XmlNode node in chartNode.ChildNodes)
                    {
                        if (node.Name == "Name")
                        {
                            // Assigning here resets the description, so a Name node must come
                            // before ChartLines. Otherwise the line names are lost. Example: Name
                            // "Speed" with lines "VX" and "VY" gives "Speed\t(VX and VY of
                            // selected axis)".
                            contentString = node.InnerText + "\t(";

                            chartData.ChartTitle = node.InnerText;
                        }
                        else if (node.Name == "ChartLines")
                        {
                            chartData.ChartLines = new List<ChartDataSource>();

                            // Each child of ChartLines describes one plotted line.
                            for (int j = 0; j < node.ChildNodes.Count; j++)
                            {
                                ChartDataSource csc = new ChartDataSource();

                                // Iterage over all chart lines
                                System.Xml.XmlNode chartSourceNode = node.ChildNodes[j];
                                foreach (System.Xml.XmlNode chartSourceProperryNode in chartSourceNode.ChildNodes)
                                {
                                    // Add ChartLines  properties 
                                    if (chartSourceProperryNode.Name == "LineName")
                                    {
                                        contentString += chartSourceProperryNode.InnerText;

                                        int canCode = GetCanCodeOfParameter(chartSourceProperryNode.InnerText);
                                        m_DisplayData.RecordingParameters.Add(canCode);
                                        // The line title carries the axis, for example "VX-1" when
                                        // Axis is "1".
                                        csc.Title = chartSourceProperryNode.InnerText + "-" + this.Axis;
                                    }
                                    else if (chartSourceProperryNode.Name == "LineColor")
                                    {
                                        // ColorConverter accepts color names or hex strings. An
                                        // invalid value throws, and the outer catch reports it.
                                        csc.Color =  (Color)ColorConverter.ConvertFromString(chartSourceProperryNode.InnerText);
                                    }
                                }
                                // " and " goes between lines but not after the last one.
                                if (j < node.ChildNodes.Count - 1)
                                    contentString += " and ";
                                chartData.ChartLines.Add(csc);
                            }

                            contentString +=" of selected axis)";
                        }


                        // Get general data
                        else if (node.Name == "GeneralData")
                        {
                            // Only Color and GridLines children are read. Other GeneralData
                            // children are ignored.
                            for (int j = 0; j < node.ChildNodes.Count; j++)
                            {
                                System.Xml.XmlNode generalNode = node.ChildNodes[j];
                                if (generalNode.Name == "Color")
                                {
                                    // Iterage over all general data properties
                                    foreach (System.Xml.XmlNode generalProperryNode in generalNode.ChildNodes)
                                    {
                                        // Add ChartLines  properties 
                                        if (generalProperryNode.Name == "FrameBackgroundColor")
                                        {
                                            // An unparsable color throws here and ends the whole
                                            // load through the outer catch.
                                            Color framebackgroundcolor = (Color)ColorConverter.ConvertFromString(generalProperryNode.InnerText);
                                            chartData.FrameBackgroundColor = framebackgroundcolor;
                                        }
                                        if (generalProperryNode.Name == "GridLinesColor")
                                        {
                                            Color gridLinesColor = (Color)ColorConverter.ConvertFromString(generalProperryNode.InnerText);
                                            chartData.GridLinesColor = gridLinesColor;
                                        }
                                    }
                                }
                                else if (generalNode.Name == "GridLines")
                                {
                                    // Iterage over GridLines properties
                                    foreach (System.Xml.XmlNode generalProperryNode in generalNode.ChildNodes)
                                    {
                                        // Add GridLines  properties 
                                        if (generalProperryNode.Name == "GridLines_IsVisible")
                                        {
                                            bool isVisible;
                                            // Text other than true or false (in any case) makes
                                            // the grid lines invisible.
                                            Boolean.TryParse(generalProperryNode.InnerText, out isVisible);
                                            chartData.GridLines_IsVisible = isVisible;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // Only the first two charts get a description label. Further charts are still
                    // added to both lists.
                    m_DisplayData.ChartDataList.Add(chartData);
                    // Add last line
                    if (i == 0)
                        LABLE_Charts1Description.Content = contentString;
                    else if (i == 1)
                        LABLE_Charts2Description.Content = contentString;
                    
                    // Every chart gets the same X axis title.
                    chartData.ChartXAxis = new ChartDataSource();
                    chartData.ChartXAxis.Title = "Recording Time";
                    ChartDataList.Add(chartData);
                }

             }
            catch (Exception e1)
            {
                 // Reports the failure in a modal error dialog with texts taken by code from
                 // MessBoxShowData. The exception is not rethrown.
                 ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(38), MessBoxShowData.Instance.GetDataDescriptionByCode(200) + "\r\n" + e1.Message + "\r\n" + MessBoxShowData.Instance.GetDataDescriptionByCode(23), EDialogTheme.ERROR);
             }

        }

        /// <summary>
        /// Must be set before Initiate, since it names the template file and the settings key. The
        /// units label is chosen only for the three names listed. Any other name leaves the label
        /// unchanged.
        /// </summary>
        public string BaseToolName
        {
            set
            {
                m_BaseToolName= value;

                if (m_BaseToolName == "CurrentControl")
                    LABLE_ValueDescriptionUnits.Content = "% of current command";
                else if (m_BaseToolName == "PositionControl")
                    LABLE_ValueDescriptionUnits.Content = "% of motion distance";
                else if (m_BaseToolName == "VelocityControl")
                    LABLE_ValueDescriptionUnits.Content = "% of velocity command";
            }

            get
            {
                return m_BaseToolName;
            }
        }

        /// <summary>
        /// Can be called from any thread because control access goes through Dispatcher.Invoke.
        /// When the box is unchecked, it clears ChartDataList and returns null. When checked, it
        /// reloads the template and returns the new container.
        /// </summary>
        public RcordingDataContainer GetDisplayData()
        {
            bool isChecked=false;
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>  isChecked = (this.CHECK_UsePredefinedDataDisplaySetting.IsChecked==true)));

            if (isChecked == false)
            {
                ChartDataList = null;
                return null;
            }

            // Initiate touches controls, so it must run on the dispatcher thread. Invoke waits for
            // it to finish, so the returned container is fully rebuilt.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() => Initiate()));

            return m_DisplayData;
        }


        /// <summary>
        /// Applies the TriggerValueSource percentage to the stored TriggerValue with truncating
        /// integer division. For example, TriggerValue 400 and text "50" give 200. Unparsable text
        /// returns 0.
        /// </summary>
        private int GetTriggerValue()
        {
            int dataDrawerPorcent;
            bool res = Int32.TryParse(this.TriggerValueSource.Text, out dataDrawerPorcent);
            if (res == false)
                return 0;

            int result = m_DisplayData.TriggerValue * dataDrawerPorcent;

            result /= 100;

            return result;

        }

        /// <summary>
        /// Matching is exact and case-sensitive against the template's trigger type text.
        /// </summary>
        private int GetTriggerType(string triggerType)
        {
            switch (triggerType)
            {
                case "None":
                    return (int)TriggerType.None;
                case "Greater than":
                    return (int)TriggerType.GreaterThan;
                case "Equal to":
                    return (int)TriggerType.EqualTo;
                case "Not equal to":
                    return (int)TriggerType.NotEqualTo;
                case "Smaller than":
                    return (int)TriggerType.SmallerThan;
                case "Rising edge":
                    return (int)TriggerType.RisingEdge;
                case "Falling edge":
                    return (int)TriggerType.FallingEdge;
                case "Manually forced":
                    return (int)TriggerType.ManuallyForced;

                default:
                    return (int)TriggerType.None;
            }
        }

        /// <summary>
        /// Turns Gap back into a whole count by adding 0.5 and truncating, which rounds positive
        /// values. With Gap 0.2 at rate 20000, gap is 4. Length divides Period by gap / rate. With
        /// Period 100, that is 100 / 0.0002 = 500000. When gap rounds to 0, length is Period
        /// truncated.
        /// </summary>
        private void GetLengthAndGap(out int gap, out int length)
        {
            gap = (int)(m_DisplayData.Gap / 1000.0 * ControllerIdentityContainer.Instance.CurrentLoopSampleRate + 0.5);

            length = (int)m_DisplayData.Period;
            if (gap != 0)
                length = (int)(m_DisplayData.Period / ((double)gap / (double)ControllerIdentityContainer.Instance.CurrentLoopSampleRate) + 0.5);
        }


        /// <summary>
        /// Splits an optional "[n]" index off the mnemonic: "vx[2]" gives index 2 and name "VX". A
        /// closing bracket must follow the opening one. The name is matched in upper case, and an
        /// unknown name returns 0.
        /// </summary>
        private int GetCanCodeOfParameter(string parameterMnemonic)
        {
            int index = 0;

            // Find if has index [x]
            int start = parameterMnemonic.IndexOf("[");
            if (start >= 0)
            {
                int end = parameterMnemonic.IndexOf("]");
                string stringIndex = parameterMnemonic.Substring(start + 1, end - start -1);
                Int32.TryParse(stringIndex, out index);
                parameterMnemonic = parameterMnemonic.Substring(0, start);
            }

            parameterMnemonic = parameterMnemonic.ToUpper();
            if (ControllerMessagesDataContainer.Instance.MnemonicToData.ContainsKey(parameterMnemonic) == false)
                return 0;

            ControllerMessagesData cmd = ControllerMessagesDataContainer.Instance.MnemonicToData[parameterMnemonic];

            int result = CanDescriptionBuilder.GetCanDescription(this.Axis, cmd.CANCode, cmd.IsArray, index);

            return result;
       }

        //------------------------
        // Properties
        //------------------------
        public string Axis { get; set; }
        /// <summary>
        /// Supplied by the host. Its text is the base that trigger value percentages are applied
        /// to.
        /// </summary>
        public TextBox TriggerValueSource { get; set; }
        /// <summary>
        /// Rebuilt by InitDataFromFile and set to null by GetDisplayData while the predefined
        /// display is off.
        /// </summary>
        public List<ChartData> ChartDataList { get; set; }
        /// <summary>
        /// Overwritten with Matrix by every Initiate call.
        /// </summary>
        public ChartListPropertiesHandler.ChartsOrder ChartsOrder { get; set; }
    }
}
