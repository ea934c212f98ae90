/*
 * The common body of the tuning sub-pages (current, velocity, position, inertia, loop parameters):
 * one labelled box per controller parameter of the loop, bound on Connect through
 * Services.AddToMessagesList. Cancel reads the values (DataControlsUploader), Apply writes the
 * edited ones (DataControlsDownloader), as the Display, Commutation and shaping pages do; OffLine
 * loads them from the offline parameter file.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GeneralServices;
using GeneralServicesForTools;
using UIDataControlsInteractionWithController;

namespace TuningLib
{
    public class LoopParametersView : UserControl, SubToolInterface, CynevexPageBaseInterface, CynevexPageCommunicationInterface
    {
        private class Parameter
        {
            public string Mnemonic;
            public Control Control;
        }

        private List<Parameter> m_Parameters = new List<Parameter>();
        protected List<string> m_CommandsList = new List<string>();
        protected Dictionary<string, Control> m_CommandStringToControl = new Dictionary<string, Control>();
        protected StackPanel m_Panel;
        private DataControlsUploader m_DataControlsUploader;
        private bool m_IsCanExitPage = true;
        private bool m_IsDataChanged;

        public event SimpleEvent UploadEndedEvent;
        public event SimpleEvent DownloadEndedEvent;
        public event SimpleEvent ErrorEvent;

        public string Axis { get; set; }
        public int MoreData { get; set; }

        public LoopParametersView()
        {
            m_Panel = new StackPanel();
            Content = new ScrollViewer { Content = m_Panel };
            m_DataControlsUploader = new DataControlsUploader();
            m_DataControlsUploader.UploadingEndedEvent += UploadEndedEventHandler;
            m_DataControlsUploader.ErrorEvent += ErrorEventHandler;
        }

        /// <summary>
        /// Adds a labelled text box for the parameter (e.g. "CurrGain", "VelFiltOn[1]").
        /// </summary>
        protected TextBox AddTextBox(string mnemonic, string caption)
        {
            TextBox textBox = new TextBox { Width = 120 };
            textBox.KeyUp += TextBox_KeyUp;
            AddRow(mnemonic, caption, textBox);
            return textBox;
        }

        /// <summary>
        /// Adds a labelled combo box whose selected index is the parameter's value.
        /// </summary>
        protected ComboBox AddComboBox(string mnemonic, string caption, params string[] items)
        {
            ComboBox comboBox = new ComboBox { Width = 160 };
            foreach (string item in items)
                comboBox.Items.Add(new ComboBoxItem { Content = item });
            comboBox.SelectionChanged += (sender, e) => { comboBox.Foreground = System.Windows.Media.Brushes.RoyalBlue; m_IsCanExitPage = false; m_IsDataChanged = true; };
            AddRow(mnemonic, caption, comboBox);
            return comboBox;
        }

        /// <summary>
        /// Adds a control built elsewhere (e.g. a filter row canvas) under the parameters.
        /// </summary>
        protected void AddElement(UIElement element)
        {
            m_Panel.Children.Add(element);
        }

        private void AddRow(string mnemonic, string caption, Control control)
        {
            StackPanel row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(2) };
            row.Children.Add(new Label { Content = caption, Width = 220 });
            row.Children.Add(control);
            m_Panel.Children.Add(row);
            m_Parameters.Add(new Parameter { Mnemonic = mnemonic, Control = control });
        }

        /// <summary>
        /// Binds the parameters to the controller's command list (loaded by the connection) and
        /// registers further ones of a derived page.
        /// </summary>
        protected virtual void InitCommandList()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            Services services = new Services();
            foreach (Parameter parameter in m_Parameters)
                services.AddToMessagesList(parameter.Mnemonic, parameter.Control, false, ref m_CommandsList, ref m_CommandStringToControl);
        }

        protected string CommandAxis
        {
            get { return string.IsNullOrEmpty(Axis) ? "A" : Axis; }
        }

        public virtual void Connect()
        {
            InitCommandList();
            BTN_CancelChanges_Click();
        }

        public virtual void Disconnect(bool isCommunicationError = false)
        {
            m_DataControlsUploader.Disconnect();
        }

        public bool IsCanExitPage() { return m_IsCanExitPage; }
        public bool IsDataChanged() { return m_IsDataChanged; }
        public virtual void Close() { }
        public bool IsAllowedConnected() { return true; }
        public bool DoShowCommunicationCombo() { return true; }
        public bool DoShowGeneralButtons() { return true; }
        public bool DoShowAxisCombo() { return true; }
        public void AxisChanged(string axis) { Axis = axis; }
        public void ViewChanged(string newView) { }
        public bool CynevexWindoDoHandleCommunicationError() { return true; }

        public void BTN_CancelChanges_Click()
        {
            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, CommandAxis);
        }

        public void BTN_ApplyChanges_Click()
        {
            DownloadData();
        }

        /// <summary>
        /// Writes the edited parameters; DownloadEndedEvent follows the last reply.
        /// </summary>
        public void DownloadData()
        {
            DataControlsDownloader downloader = new DataControlsDownloader();
            downloader.DownloadingEndedEvent += DownloadEndedEventHandler;
            downloader.ErrorEvent += ErrorEventHandler;
            downloader.StartDownloading(m_CommandsList, m_CommandStringToControl, CommandAxis);
        }

        /// <summary>
        /// Offline load: each box takes its value from the offline parameter file through the
        /// par.txt section named as the page's class (e.g. #[VelocityControl]), as the motion
        /// pages do; a combo box's value is its selected index.
        /// </summary>
        public virtual void BTN_OffLine_Click()
        {
            string[] values = MotionLib.OffLineParameters.Read(GetType().Name);
            if (values == null)
                return;
            for (int i = 0; i < values.Length && i < m_Parameters.Count; i++)
            {
                if (values[i] != null && m_Parameters[i].Control is ComboBox)
                    ((ComboBox)m_Parameters[i].Control).SelectedIndex = int.Parse(values[i]);
                else if (values[i] != null)
                    ((TextBox)m_Parameters[i].Control).Text = values[i];
            }
            m_IsCanExitPage = true;
            m_IsDataChanged = false;
        }

        protected void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Tab || e.Key == Key.LeftShift || e.Key == Key.RightShift)
                return;
            ((Control)sender).Foreground = System.Windows.Media.Brushes.RoyalBlue;
            MarkChanged();
        }

        protected void MarkChanged()
        {
            m_IsCanExitPage = false;
            m_IsDataChanged = true;
        }

        private void UploadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitPage = true;
            m_IsDataChanged = false;
            if (UploadEndedEvent != null)
                UploadEndedEvent(this, e);
        }

        private void DownloadEndedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            m_IsCanExitPage = true;
            m_IsDataChanged = false;
            if (DownloadEndedEvent != null)
                DownloadEndedEvent(this, e);
        }

        protected void ErrorEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            if (ErrorEvent != null)
                ErrorEvent(this, e);
        }
    }
}
