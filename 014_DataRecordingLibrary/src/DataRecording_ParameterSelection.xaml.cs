/*
 * Lets the user choose a controller message, an axis and, for array messages, an element index.
 * Each lookup of the selected message goes through
 * ControllerMessagesDataContainer.Instance.MnemonicToData, keyed by the selected mnemonic in upper
 * case. A selection change enables the index box only for array messages and shows their allowed
 * range. Init has to run to fill the categories and connect the axis box, and Clear empties the
 * list and disconnects the box again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GeneralServicesForTools;

namespace DataRecordingLibrary
{
    /// <summary>
    /// Interaction logic for DataRecording_ParameterSelection.xaml
    /// </summary>
    public partial class DataRecording_ParameterSelection : UserControl
    {
        #region Constructors & Init

        public DataRecording_ParameterSelection()
        {
            InitializeComponent();

            this.CTRL_ParametersList.MessageSelectionChangedEvent += MessageSelectionChangedEventHandler;
            this.CTRL_ParametersList.MessagesDataContainer = ControllerMessagesDataContainer.Instance;
        }

        private void MessageSelectionChangedEventHandler(object sender, SimpleEvent_EventArgs e)
        {
            // ParameterData and ArrayIndex use this same upper-cased lookup of the current
            // selection.
            ControllerMessagesData messagesData = ControllerMessagesDataContainer.Instance.MnemonicToData[CTRL_ParametersList.SelectedMessage.ToUpper()];
            if (messagesData.IsArray == ControllerMessagesData.BoolData.True)
            {
                TBOX_SelectIndex.IsReadOnly = false;
                
                // For example, a MaxArrayIndex of 8 shows the label 1 - 8; the typed index is not
                // checked against this range here.
                LABLE_SelectIndexRange.Content = "1 - " + messagesData.MaxArrayIndex.ToString();
            }
            else
            {
                // Non-array messages lock and empty the box, and ArrayIndex reports -1 for them.
                TBOX_SelectIndex.IsReadOnly = true;
                TBOX_SelectIndex.Text = "";
                LABLE_SelectIndexRange.Content = "";
            }
        }

        public void Init()
        {
            this.CTRL_ParametersList.InitCategories();
            this.CBOX_SelectAxis.Connect();
        }
        #endregion

        ////////////////

        #region Public Methods & Properties
            
        public ControllerMessagesData ParameterData
        {
            get
            {
                // Without a loaded map, this returns null instead of looking anything up.
                if (ControllerMessagesDataContainer.Instance.MnemonicToData == null)
                {
                    return null;
                }

                ControllerMessagesData selectedData = ControllerMessagesDataContainer.Instance.MnemonicToData[CTRL_ParametersList.SelectedMessage.ToUpper()];
                return selectedData;
            }

            set
            {
                this.CTRL_ParametersList.SelectedMessage = value.Mnemonic;
            }
        }

        public string AxisLetter
        {
            get
            {
                return CBOX_SelectAxis.Text;
            }
            set
            {
                if (value == null || value == "")
                {
                    return;
                }

                // Maps the first letter to a combo index by its distance from 'A', so "C" gives 2;
                // the rest of the string is ignored.
                char axis = value[0];
                axis -= 'A';
                int axisNum = axis;
                CBOX_SelectAxis.SelectedIndex = axisNum;
            }
        }

        public int ArrayIndex
        {
            get 
            {
                ControllerMessagesData selectedData = ControllerMessagesDataContainer.Instance.MnemonicToData[CTRL_ParametersList.SelectedMessage.ToUpper()];
                // Non-array messages report -1, while for arrays text that does not parse reports
                // 0.
                if (selectedData.IsArray == ControllerMessagesData.BoolData.False)
                {
                    return -1;
                }

                int number = 0;
                int.TryParse(TBOX_SelectIndex.Text, out number);
                return number;                
            }

            set
            {
                TBOX_SelectIndex.Text = value.ToString();
            }
        }

        public void Clear()
        {
            this.CTRL_ParametersList.Clear();
            TBOX_SelectIndex.Text = "";
            this.CBOX_SelectAxis.Disconnect(false);
        }

        #endregion

        ////////////////

        private void TBOX_SelectIndex_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any mouse press empties the box and resets its colour before typing starts.
            TBOX_SelectIndex.Text = "";
            TBOX_SelectIndex.Foreground = System.Windows.Media.Brushes.Black;
        }

        public void SetCategoryToAll()
        {
            CTRL_ParametersList.SetCategoryToAll();
        }
    }
}
