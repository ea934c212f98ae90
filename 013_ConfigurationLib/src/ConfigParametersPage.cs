/*
 * Common body of the plain configuration pages (analog I/O, position mode, digital inputs, I/O
 * functions, motor parameters, protections): one label and one text box per controller
 * parameter, read through DataControlsUploader and written through DataControlsDownloader for the
 * page's axis, as DigitalOutput does for its parameters. A key press in a box turns it blue, which
 * both marks it for the next download and clears m_IsCanExitTool until an upload, download, error
 * or disconnect sets it again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Communication;
using GeneralServices;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;

namespace ConfigurationLib
{
    /// <summary>
    /// Each instance keeps m_Parameters, m_Labels and m_TextBoxes index-aligned: row i holds the
    /// caption and the text box for parameter i, and the command list is built from that alignment.
    /// </summary>
    public class ConfigParametersPage : UserControl, CynevexPageCommunicationInterface, CynevexPageBaseInterface, SubToolInterface
    {
        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        private readonly string[] m_Parameters;
        private readonly string[] m_Titles;
        private readonly List<Label> m_Labels = new List<Label>();
        private readonly List<TextBox> m_TextBoxes = new List<TextBox>();
        private List<string> m_CommandsList;
        private Dictionary<string, Control> m_CommandStringToControl;
        private DataControlsUploader m_DataControlsUploader;
        /// <summary>
        /// True when the page may be left without losing edits; IsCanExitPage returns it as is and
        /// IsDataChanged returns its inverse.
        /// </summary>
        private bool m_IsCanExitTool;

        /// <summary>
        /// parameters are the controller mnemonics (e.g. "DInMode[1]"), titles their captions.
        /// </summary>
        protected ConfigParametersPage(string[] parameters, string[] titles)
        {
            m_Parameters = parameters;
            m_Titles = titles;
            m_IsCanExitTool = true;

            // The grid has two columns, auto-sized captions and 120-pixel text boxes, and one row
            // per parameter; titles must have at least as many entries as parameters or titles[i]
            // throws.
            Grid grid = new Grid();
            grid.Margin = new Thickness(10);
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(120) });
            for (int i = 0; i < parameters.Length; i++)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                Label label = new Label();
                label.Content = titles[i];
                Grid.SetRow(label, i);
                grid.Children.Add(label);
                m_Labels.Add(label);

                TextBox textBox = new TextBox();
                textBox.Margin = new Thickness(2);
                textBox.KeyUp += new KeyEventHandler(TextBox_KeyUp);
                Grid.SetRow(textBox, i);
                Grid.SetColumn(textBox, 1);
                grid.Children.Add(textBox);
                m_TextBoxes.Add(textBox);
            }
            Content = grid;

            // One uploader is built here and reused for every upload; its end and error events
            // both set the page back to exitable.
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += new SimpleEvent(UploadEndedEventHandler);
            m_DataControlsUploader.ErrorEvent += new SimpleEvent(ErrorEventHandler);
        }

        /// <summary>
        /// Lets a page change a caption, e.g. a unit that depends on the operation mode.
        /// </summary>
        protected void SetTitle(int row, string title)
        {
            // row must be below the parameter count, as m_Labels has exactly one label per
            // parameter.
            m_Labels[row].Content = title;
        }

        public string Axis { get; set; }

        public int MoreData { get; set; }

        private string CurrentAxis
        {
            // A null or empty Axis falls back to "A", e.g. a page with no axis set reads and
            // writes on axis A.
            get { return (Axis == null || Axis == "") ? "A" : Axis; }
        }

        #region Page interfaces

        public void Connect()
        {
            CommHandler commHandler = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            // With no connection at the current index, the command list stays unbuilt and nothing
            // is read.
            if (commHandler == null)
                return;
            InitCommandList();
            StartUploadingData();
        }

        public void Disconnect(bool isCommunicationError = false)
        {
            m_IsCanExitTool = true;
            // Marks the page exitable before stopping the uploader, so pending edits are not
            // reported as changes after a disconnect.
            m_DataControlsUploader.Disconnect();
        }

        public bool IsCanExitPage()
        {
            return m_IsCanExitTool;
        }

        public bool IsDataChanged()
        {
            return !m_IsCanExitTool;
        }

        public void Close()
        {
        }

        public bool IsAllowedConnected() { return true; }

        public bool DoShowCommunicationCombo() { return true; }

        public bool DoShowGeneralButtons() { return true; }

        public bool DoShowAxisCombo() { return false; }

        public void AxisChanged(string axis) { }

        public void ViewChanged(string newView) { }

        public bool CynevexWindoDoHandleCommunicationError() { return true; }

        #endregion

        #region Buttons

        public void BTN_CancelChanges_Click()
        {
            // Reads the values from the controller again, overwriting edited boxes; before the
            // first Connect the command list is null and nothing happens.
            StartUploadingData();
        }

        public void BTN_ApplyChanges_Click()
        {
            // Builds the command list if Apply comes before any Connect.
            if (m_CommandsList == null)
                InitCommandList();
            // A new downloader is made on each click and hooked to the page's end and error
            // handlers.
            DataControlsDownloader downloader = new DataControlsDownloader();
            downloader.DownloadingEndedEvent += new SimpleEvent(DownloadEndedEventHandler);
            downloader.ErrorEvent += new SimpleEvent(ErrorEventHandler);
            downloader.StartDownloading(m_CommandsList, m_CommandStringToControl, CurrentAxis);
        }

        public void BTN_OffLine_Click()
        {
        }

        #endregion

        private void InitCommandList()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            Services services = new Services();
            // Hands each parameter over with the text box of the same row, filling m_CommandsList
            // and m_CommandStringToControl through ref.
            for (int i = 0; i < m_Parameters.Length; i++)
                services.AddToMessagesList(m_Parameters[i], m_TextBoxes[i], false, ref m_CommandsList, ref m_CommandStringToControl);
        }

        private void StartUploadingData()
        {
            // Guards against Cancel or another upload request before InitCommandList has run.
            if (m_CommandsList == null || m_CommandStringToControl == null)
                return;
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, CurrentAxis);
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Tab and left Shift are ignored so moving between boxes with Tab or Shift+Tab does
            // not mark a box as edited.
            if (e.Key == Key.Tab || e.Key == Key.LeftShift)
                return;
            ((TextBox)sender).Foreground = Brushes.RoyalBlue;
            // Any other key makes the page unexitable until an upload, download, error or
            // disconnect sets the flag again.
            m_IsCanExitTool = false;
        }

        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // Each handler resets the exit flag first, then forwards the event with this page as
            // the sender.
            m_IsCanExitTool = true;
            if (UploadEndedEvent != null)
                UploadEndedEvent(this, e);
        }

        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            if (DownloadEndedEvent != null)
                DownloadEndedEvent(this, e);
        }

        private void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitTool = true;
            if (ErrorEvent != null)
                ErrorEvent(this, e);
        }
    }
}
