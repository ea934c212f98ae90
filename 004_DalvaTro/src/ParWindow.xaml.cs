/*
 * A window that shows the controller's scalar parameters in a grid and exchanges their values over
 * the current connection. On construction, if a connection exists, it gathers the mnemonics of
 * parameter entries that are not arrays and creates a TextBox for each. It registers each mnemonic
 * and box with a Services helper, then starts a DataControlsUploader over those commands for the
 * axis. One button rebuilds the grid rows from names, mnemonics and box texts. Grid edits are
 * copied back into the matching box, and another button starts a DataControlsDownloader over the
 * same commands. An empty Axis defaults to "A".
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using Communication;
using UIDataControlsInteractionWithController;
using GeneralServicesForTools;
using System.Collections.ObjectModel;

namespace DalvaTro
{
    /// <summary>
    /// Interaction logic for ParWindow.xaml
    /// </summary>
    public partial class ParWindow : Window
    {
        /// <summary>
        /// One grid row: display name, controller mnemonic and value text.
        /// </summary>
        public struct DG_List
        {
            public string Name { get; set; }
            public string Key { get; set; }
            public string Val { get; set; }
        }

        /// <summary>
        /// Number of mnemonics gathered by IntKeyStr; it bounds every loop over KeyStr, ParStr and
        /// TB.
        /// </summary>
        private int i;
        ObservableCollection<DG_List> infoList = new ObservableCollection<DG_List>();
        DB db = new DB();
        /// <summary>
        /// Room for 251 boxes; box k holds the value for KeyStr[k] and grid row k.
        /// </summary>
        TextBox[] TB = new TextBox[251];
        List<string> m_CommandsList;
        Dictionary<string, Control> m_CommandStringToControl;
        DataControlsUploader m_DataControlsUploader;
        /// <summary>
        /// Indexed in parallel with ParStr, which holds the display names.
        /// </summary>
        List<string> KeyStr = new List<string>();
        List<string> ParStr = new List<string>();


        /// <summary>
        /// Connect runs once here, so the data is loaded only if a connection exists when the
        /// window opens.
        /// </summary>
        public ParWindow()
        {
            InitializeComponent();
            m_DataControlsUploader = new DataControlsUploader();
            Connect();
        }

        public void Connect()
        {
            CommHandler currentConn = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);

            if (null == currentConn)
            {
                return;
            }

            // Order matters: IntKeyStr fills KeyStr and this.i, which InitCommandList loops over,
            // and the upload needs the lists that InitCommandList builds.
            IntKeyStr();
            InitCommandList();
            StartUploadingData();
        }

        private void InitCommandList()
        {
            m_CommandsList = new List<string>();
            m_CommandStringToControl = new Dictionary<string, Control>();
            Services s = new Services();
            // The bound is the field this.i; the local i is only the index.
            for (int i = 0; i < this.i; i++)
            {
                TB[i] = new TextBox();
                // Maps each mnemonic to its box, so a value for that command lands in TB[i].
                s.AddToMessagesList(KeyStr[i], TB[i], false, ref m_CommandsList, ref m_CommandStringToControl);
            }
        }

        private void StartUploadingData()
        {
            // Nothing is uploaded before InitCommandList has built both collections.
            if (m_CommandsList == null || m_CommandStringToControl == null) return;

            string axis = Axis;
            // Axis is never set in this window, so uploads and downloads use "A" unless a caller
            // sets it.
            if (axis == null || axis == "")
            {
                axis = "A";
            }

            m_DataControlsUploader.StartUploadingData(m_CommandsList, m_CommandStringToControl, axis);
        }

        private void StartDownloading()
        {
            DataControlsDownloader dataControlsDownloader = new DataControlsDownloader();
            string axis = Axis;
            if (axis == null || axis == "")
            {
                axis = "A";
            }

            dataControlsDownloader.StartDownloading(m_CommandsList, m_CommandStringToControl, axis);
        }

        #region CynevexPageCommunicationInterface Members

        public string Axis { get; set; }

        #endregion

        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Переменная c получает выбранный элемент в ListBoxItem
            Control c = sender as Control;
            // The item's content text picks the action: "Two" shows the control's ToString text,
            // and "One" or any other item does nothing.
            switch (((ListBoxItem)c).Content.ToString())
            {
                case "One":
                    break;

                case "Two":
                    MessageBox.Show(c.ToString());
                    break;
            }
        }

        private void DG_Par_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            StartDownloading();
        }

        private void DG_Par_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGrid dg = (DataGrid)sender;
            // SelectedIndex equals the TB index because rows are built in TB order. With
            // CanUserAddRows on and this.i = 5, the new-item row has index 5 and is rejected.
            if (dg.SelectedIndex < 0 || dg.SelectedIndex >= this.i) return;
            string s = ((e.EditingElement as TextBox).Text);
            TB[dg.SelectedIndex].Text = s;
            // Coloured text marks a value edited in the grid.
            TB[dg.SelectedIndex].Foreground = System.Windows.Media.Brushes.RoyalBlue;
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Empties the grid first; the collection is recreated on the first pass of the loop.
            infoList = null;
            DG_Par.ItemsSource = infoList;
            for (int i = 0; i < this.i; i++)
            {
                if (infoList == null)
                {
                    infoList = new ObservableCollection<DG_List>();

                }
                DG_List info = new DG_List();
                info.Name = ParStr[i];
                info.Key = KeyStr[i];
                info.Val = TB[i].Text;
                infoList.Add(info);

                // The settings and the rebind run once per added row, so when the loop ends the
                // grid shows all this.i rows.
                DG_Par.AutoGenerateColumns = false;
                DG_Par.CanUserAddRows = true;
                DG_Par.ItemsSource = null;
                DG_Par.ItemsSource = infoList;
            }
        }

        /// <summary>
        /// Keeps entries flagged as parameters and not as arrays, counting them in this.i. ParStr
        /// is replaced whole and indexed with the same index, so it needs at least this.i names in
        /// the same order.
        /// </summary>
        void IntKeyStr()
        {
            List<ControllerMessagesData> CynevexControllerMessages = ControllerMessagesDataContainer.Instance.ControllerMessagesList;

            {
                foreach (ControllerMessagesData info in CynevexControllerMessages)
                {
                    if (info.IsParameter == ControllerMessagesData.BoolData.True && info.IsArray != ControllerMessagesData.BoolData.True)
                    {
                        KeyStr.Add(info.Mnemonic);
                        this.i++;
                    }
                }
                ParStr = db.IntGoods();
            }

        }
    }
}
