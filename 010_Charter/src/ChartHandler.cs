using System;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows;
using GeneralServicesForTools;
using Communications;
using SelneNia;
using System.IO;

namespace Charter
{
    /// <summary>
    /// Interaction logic for ChartHandler.xaml
    /// </summary>
    public partial class ChartHandler : UserControl
    {
        private ChartListContainer m_ChartListContainer;
        private ChartListPropertiesHandler m_ChartListPropertiesHandler;
        private ChartPropertiesHandler m_ChartPropertiesHandler;
        private Analysis m_Analysis;
        private About m_About;
        private bool m_IsFromLoadFunction;


        /// <summary>
        /// CTOR - Define a new instance of the class's main controls.
        /// </summary>
        public ChartHandler()
        {
            
            //Chart list that holds all charts
            m_ChartListContainer = new ChartListContainer();
            m_ChartListContainer.GoToChartContainerPropertyEvent += GoToChartProperties;

            //Management functionality
            m_ChartListPropertiesHandler = new ChartListPropertiesHandler();
            m_ChartListPropertiesHandler.ChartDataLoaded += ChartPropertiesLoaded;
            m_ChartListPropertiesHandler.GetGraphData += GetGraphData;
            m_ChartListPropertiesHandler.UseTemplateFile += UseTemplateFileEvent;

            //Chart data properties
            m_ChartPropertiesHandler = new ChartPropertiesHandler();
            m_ChartPropertiesHandler.BackToChartEvent += GoFromChartPropertiesToChartList;

            //Analysis
            m_Analysis = new Analysis();

            // About
            m_About = new About();

            // The handlers above are created before InitializeComponent because the tab setup
            // below uses them. The preselected Management tab calls InitChartsList during
            // construction.
            InitializeComponent();

            m_IsFromLoadFunction = false;

            // Init the Tab buttons
            if (MainMenu.LanguageType == 0)
            {
                TAB_Buttons.AddButton("Management");
                TAB_Buttons.AddButton("About");
                TAB_Buttons.AddButton("Analysis");
                TAB_Buttons.AddButton("Charts");
                TAB_Buttons.ButtonClickedEvent += TAB_Buttons_Clicked;
                // The handler is attached before this click, so the click runs the Management
                // branch and fills the frame at startup.
                TAB_Buttons.ClickButton("Management");
            }
            if (MainMenu.LanguageType == 1)
            {
                TAB_Buttons.AddButton("管理");
                TAB_Buttons.AddButton("关于");
                TAB_Buttons.AddButton("分析");
                TAB_Buttons.AddButton("图表");
                TAB_Buttons.ButtonClickedEvent += TAB_Buttons_Clicked;
                TAB_Buttons.ClickButton("管理");
            }

        }//ctor

        #region Navigation methods

        /// <summary>
        /// GoToChartProperties - navigates to the chart properties window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GoToChartProperties(object sender, ChartData_EventArgs e)
        {
            // The chart data is handed over before navigating, so the properties page opens with
            // the chart that raised the event.
            m_ChartPropertiesHandler.PropetiesChartData = e.TheChartData;
            FRAME_HandlerType.Navigate(m_ChartPropertiesHandler);
        }//GoToChartProperties

        /// <summary>
        /// GoFromChartPropertiesToChartList - navigates from the chart properties window to the chart list window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GoFromChartPropertiesToChartList(object sender, ChartData_EventArgs e)
        {
            // Edited data is passed back to the list before it is shown again.
            m_ChartListContainer.SetChatData(e.TheChartData);
            FRAME_HandlerType.Navigate(m_ChartListContainer);
        }//GoFromChartPropertiesToChartList

        /// <summary>
        /// GoToChartList - navigates to the chart list window.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GoToChartList(object sender, SimpleEvent_EventArgs e)
        {
            FRAME_HandlerType.Navigate(m_ChartListContainer);
        }//GoToChartList
       


        #endregion //Navigation methods

        #region Button Click Events

        /// <summary>
        /// GetGraphData - event indicates that graph data was requested - shows the file name as the title and saves the management data.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GetGraphData(object sender, SimpleEvent_EventArgs e)
        {
            //file has been loaded from the management 
            LABLE_ChartTitle.Text = System.IO.Path.GetFileName(e.Message);
            // The management data is saved each time graph data is requested, right after the
            // title shows the file name.
            m_ChartListPropertiesHandler.Save();
        }//GetGraphData

        /// <summary>
        /// ChartPropertiesLoaded -  event indicates that the data about the charts is loaded - shows the file name as the title and initiates the charts in the selected order.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChartPropertiesLoaded(object sender, SimpleEvent_EventArgs e)
        {
            try
            {
                LABLE_ChartTitle.Text = System.IO.Path.GetFileName(e.Message);

                // The order must be given to the container before InitiateCharts, which builds the
                // charts in that order.
                m_ChartListContainer.ChartsOrder = m_ChartListPropertiesHandler.SelectedChartsOrder;
                m_ChartListContainer.InitiateCharts();
            }
            catch (Exception ex)
            {
                // Any failure while setting the title or building the charts is shown to the user
                // in a modal dialog instead of being thrown to the event source.
                ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(5), "ChartHandler - " + ex.Message + "\r\n" + MessBoxShowData.Instance.GetDataDescriptionByCode(23), EDialogTheme.INFO, "", "", false);
            }
        }//ChartPropertiesLoaded

        /// <summary>
        /// UseTemplateFileEvent -  event indicates that a template file is used - initiates the charts.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UseTemplateFileEvent(object sender, SimpleEvent_EventArgs e)
        {
            m_ChartListContainer.InitiateCharts();
        }//UseTemplateFileEvent
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {

            // The two language branches must stay in step. The clicked label is compared with the
            // exact text added for that language, and a change made in only one branch makes the
            // languages behave differently.
            if (MainMenu.LanguageType == 0) 
            {
                // About is told to exit before any branch runs, even when About is clicked again
                // or the click then returns because no file is loaded.
                if (FRAME_HandlerType.Content is About)
                {
                    m_About.Exit();
                }

                if (e.Message == "Management")
                {
                    // The chart list is rebuilt each time Management is shown, so the page
                    // reflects the current file.
                    m_ChartListPropertiesHandler.InitChartsList();
                    FRAME_HandlerType.Navigate(m_ChartListPropertiesHandler);
                }//if (e.Message == "Management")
                else if (e.Message == "About")
                {
                    // About, Charts and Analysis stay inert until a graph file name is set.
                    // Management is the only tab usable before a file is loaded.
                    if (m_ChartListPropertiesHandler.GraphFile == "")
                        return;

                    m_About.Insert();
                    FRAME_HandlerType.Navigate(m_About);
                }//if (e.Message == "About")

                else if (e.Message == "Charts")
                {

                  
                    if (m_ChartListPropertiesHandler.GraphFile == "")
                        //If the file is not loaded, 
                        return;

                    Object o = FRAME_HandlerType.Content;
                    // avoid the case the user closed the chart from graph window,  enable insert the forst time by
                    // the loading funijction
                    if (o.GetType().Name.Contains("ChartPropertiesHandler") && (false == m_IsFromLoadFunction))
                        return;

                    // While the chart list is in properties mode, the Charts tab reopens the
                    // properties page with a fresh data source list instead of the chart list.
                    if (m_ChartListContainer.IsPropertiesMode)
                    {
                        m_ChartPropertiesHandler.RefreshDataSourceList();
                        FRAME_HandlerType.Navigate(m_ChartPropertiesHandler);
                    }
                    else
                    {
                        // Coming back from Analysis rebuilds the charts before they are shown
                        // again. Switching between other tabs keeps the charts as they are.
                        if (FRAME_HandlerType.Content == m_Analysis)
                            ReLoadChart();

                        FRAME_HandlerType.Navigate(m_ChartListContainer);
                    }
                }//if (e.Message == "Charts")
            
                else if (e.Message == "Analysis")
                {
                    if (m_ChartListPropertiesHandler.GraphFile == "")
                        //If the file is not loaded, 
                        return;
                    FRAME_HandlerType.Navigate(m_Analysis);
                }//if (e.Message == "Analysis")

            }

            if (MainMenu.LanguageType == 1)
            {
                if (FRAME_HandlerType.Content is About)
                {
                    m_About.Exit();
                }

                if (e.Message == "管理")
                {
                    m_ChartListPropertiesHandler.InitChartsList();
                    FRAME_HandlerType.Navigate(m_ChartListPropertiesHandler);
                }//if (e.Message == "Management")
                else if (e.Message == "关于")
                {
                    if (m_ChartListPropertiesHandler.GraphFile == "")
                        return;

                    m_About.Insert();
                    FRAME_HandlerType.Navigate(m_About);
                }//if (e.Message == "About")

                else if (e.Message == "图表")
                {
                    if (m_ChartListPropertiesHandler.GraphFile == "")
                        //If the file is not loaded, 
                        return;

                    Object o = FRAME_HandlerType.Content;
                    // avoid the case the user closed the chart from graph window,  enable insert the forst time by
                    // the loading funijction
                    if (o.GetType().Name.Contains("ChartPropertiesHandler") && (false == m_IsFromLoadFunction))
                        return;

                    if (m_ChartListContainer.IsPropertiesMode)
                    {
                        m_ChartPropertiesHandler.RefreshDataSourceList();
                        FRAME_HandlerType.Navigate(m_ChartPropertiesHandler);
                    }
                    else
                    {
                        if (FRAME_HandlerType.Content == m_Analysis)
                            ReLoadChart();

                        FRAME_HandlerType.Navigate(m_ChartListContainer);
                    }
                }//if (e.Message == "Charts")
                else if (e.Message == "分析")
                {
                    if (m_ChartListPropertiesHandler.GraphFile == "")
                        //If the file is not loaded, 
                        return;
                    FRAME_HandlerType.Navigate(m_Analysis);
                }//if (e.Message == "Analysis")
            }
        }//TAB_Buttons_Clicked

        #endregion //Button Click Events

        #region General Interface Implementation

        /// <summary>
        /// UserControl_SizeChanged - activated when the user changes the size of the user control - changes the GUI setup accordingly
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //The height of the controls is equal to the user control size substracted by 30 (for buttons)
            FRAME_HandlerType.Height = this.ActualHeight - 30;
            FRAME_HandlerType.Width = this.ActualWidth;
        }//UserControl_SizeChanged

        /// <summary>
        /// EnableHandling - enables or disables the tab buttons - avoids problems with fast clicking.
        /// </summary>
        /// <param name="isEnabled"></param>
        public void EnableHandling(bool isEnabled)
        {
            TAB_Buttons.IsEnabled = isEnabled;
        }//EnableHandling

        /// <summary>
        /// ReLoadChart - initiates the set of charts again.
        /// </summary>
        public void ReLoadChart()
        {
            m_ChartListContainer.InitiateCharts();
        }//ReLoadChart

        /// <summary>
        /// LoadChart - takes the data always from file. no need to check whether the data are the same as what appears in GUI
        /// </summary>
        /// <param name="filePath"></param>
        public void LoadChart(string filePath)
        {
            Log4NetWrapper.Instance.LogDebug("ChartHandler", "LoadChart", "Start loading");
            // Must be set before the Charts tab is clicked below, so the click is not blocked when
            // the frame still shows the chart properties page. It is set back to false once that
            // click has run, so the guard blocks again afterwards.
            m_IsFromLoadFunction = true;
            m_ChartListPropertiesHandler.LoadChart(filePath);
            // Tab buttons are disabled right after starting the load, and this class never enables
            // them again. Another caller must call EnableHandling(true) once loading ends, or the
            // tabs stay locked.
            EnableHandling(false);

            // after loading a file, pressing "Charts" will open the charts if not
            // openned before and will not open the properties window
            if (MainMenu.LanguageType == 0)
            {
                TAB_Buttons.ClickButton("Charts");
            }

            if (MainMenu.LanguageType == 1)
            {
                TAB_Buttons.ClickButton("图表");
            }
            m_IsFromLoadFunction = false;
        }//LoadChart

        /// <summary>
        /// LoadChartNotFromFile - Loads a chart the class already holds.
        /// </summary>
        public void LoadChartNotFromFile()
        {
            m_ChartListContainer.InitiateCharts();
            // The container is built first, then the management view is refreshed from the same
            // data already held.
            m_ChartListPropertiesHandler.InitCharts();
        }

        /// <summary>
        /// Close - exits the about window.
        /// </summary>
        public void Close()
        {
            m_About.Exit();
        }//Close

        /// <summary>
        /// SelectedChartsOrder - sets the selected charts order.
        /// </summary>
        public ChartListPropertiesHandler.ChartsOrder SelectedChartsOrder
        {
            set { 
                  m_ChartListPropertiesHandler.SelectedChartsOrder = value; 
            }
        }//SelectedChartsOrder

        /// <summary>
        /// GraphFile - get or set the name of the graph file
        /// </summary>
        public string GraphFile
        {
            get
            {
                return m_ChartListPropertiesHandler.GraphFile;
            }
            set
            {
                m_ChartListPropertiesHandler.GraphFile = value;
            }
        }//GraphFile

        /// <summary>
        /// IsThinFormat - Allows to reduce the width of the chart control and the font of the chart title.
        /// </summary>
        public bool IsThinFormat
        {
            set
            {
                // Setting false does nothing: the thin layout cannot be turned off once set.
                if (value == true)
                {
                    LABLE_ChartTitle.MaxWidth = 250;
                    LABLE_ChartTitle.FontSize = 11;
                    m_ChartListPropertiesHandler.IsThinFormat = true;
                }
            }
        }//IsThinFormat



        /// <summary>
        /// GraphParent - holds the graph parent from external implementation.
        /// </summary>
        public string GraphParent
        {
            set
            {
                // The same parent is passed to every page, so pages created in the constructor all
                // share one graph parent.
                m_ChartListContainer.GraphParent = value;
                m_ChartListPropertiesHandler.GraphParent = value;
                m_ChartPropertiesHandler.GraphParent = value;
                m_Analysis.GraphParent = value;
                m_About.GraphParent = value;
            }
        }//GraphParent

        /// <summary>
        /// IsFreezAxes - when set to true the X axes and Y axes are locked - cant be changed.
        /// </summary>
        public bool IsFreezAxes
        {
            set { m_ChartListContainer.IsFreezAxes = value; } 
        }//IsFreezAxes

        #endregion //General Interface Implementation

    }//class ChartHandler
}//Charter
