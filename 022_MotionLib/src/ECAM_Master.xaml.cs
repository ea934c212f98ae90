/*
 * Edits one electronic cam table's master source, master initial value and gap, and tracks whether
 * the user has made unsaved edits. The master is picked from the embedded parameter selector with
 * the Select button, or is rebuilt from a numeric CAN code by SetMaster or
 * GetMasterDescriptionFromCanCode. In both cases TBOX_Master.DataContext holds the ParameterData
 * and its Text shows that parameter's description. InitCommandList turns the current master back
 * into its CAN code and registers the three text boxes under command names indexed by the table
 * number. Edited fields turn RoyalBlue and clear m_IsCanExitTool, which IsCanExitPage and
 * IsDataChanged report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;


using GeneralServices;
using GeneralServicesWithCommunication;
using GeneralServicesForTools;
using Communication;
using DataRecordingLibrary;
using UIDataControlsInteractionWithController;
using SelneNia;

namespace MotionLib
{
    /// <summary>
    /// Interaction logic for ECAM_Master.xaml
    /// </summary>
    public partial class ECAM_Master : UserControl, CynevexPageCommunicationInterface
    {
        /// <summary>
        /// True while the page holds no unsaved user edit; TextBox_KeyUp and
        /// ComboBox_SelectionChanged change it, and IsCanExitPage and IsDataChanged only read it.
        /// </summary>
        bool m_IsCanExitTool;
        /// <summary>
        /// ComboBox_SelectionChanged does nothing while this is false, so selection changes are not
        /// counted as edits until it is set.
        /// </summary>
        bool m_IsInitiated = false;
        //
        // Contructor
        // ------------------------------------------------------------
        public ECAM_Master()
        {
            InitializeComponent();
            
            m_IsCanExitTool = true;
            m_IsInitiated = false;
        }

        #region CynevexPageCommunicationInterface Members

        //
        // Connect to ...
        // --------------------------------------------
        public void Connect()
        {
            // Uses the connection currently selected in the global list; with no connection the
            // parameter selector is left uninitialised.
            CommHandler conn = ConnHandlerList.Instance.GetConnection(ConnHandlerList.Instance.CurrentConnectionIndex);
            if (conn == null)
            {
                return;
            }

            // Invoke runs Init on the selector's UI thread and blocks until it completes, so
            // Connect can be called from a thread other than the UI thread.
            DATAREC_ParameterSelection.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                    delegate() { DATAREC_ParameterSelection.Init(); }));
        }

        //
        // Disconnect from ...
        // --------------------------------------------
        public void Disconnect(Boolean isCommunicationError = false)
        {
        }

        //
        // Check if the user can exit the page without loosing anything
        // The function returns true - if the user data does not differ from controller data,
        // false otherwise
        // ------------------------------------------------------------
        public bool IsCanExitPage()
        {
            return m_IsCanExitTool;
        }

        //
        // Check if the user data was changed
        // The method is needed in case if we are exiting via TreeView (and not the Command icon) 
        // We are not allowed to check IsCanExitPage because after exiting via the Command icon 
        // the field m_IsCanExitTool is not set correct yet in the combobox selection changed event handler
        // The method returns true - if the user data does not differ from controller data,
        // false otherwise
        // ------------------------------------------------------------
        public Boolean IsDataChanged()
        {
            return !m_IsCanExitTool;
        }

        //
        // Close this page
        // ------------------------------------------------------------
        public void Close()
        {
        }

        //
        // Check is we are allowed to be connected to controller
        // Here: always allowed
        // ------------------------------------------------------------
        public bool IsAllowedConnected()
        {
            return true;
        }

        //
        // Do we show the controller ports combobox for this page
        // ------------------------------------------------------------
        public bool DoShowCommunicationCombo()
        {
            return true;
        }

        //
        // Do we show the connect/onLine/cancel buttons bar
        // ------------------------------------------------------------
        public bool DoShowGeneralButtons()
        {
            return true;
        }

        //
        // Do we show the axis selection combobox
        // ------------------------------------------------------------
        public bool DoShowAxisCombo()
        {
            return false;
        }

        //
        // Check what to do when the selected axis was changed
        // ------------------------------------------------------------
        public void AxisChanged(string axis)
        {
        }

        //
        // Check what to do when the window must be changed in case of hardware error
        // ------------------------------------------------------------
        public void ViewChanged(string newView)
        {
        }

        //
        // Check if we handle communication errors
        // Return false, if not
        // ------------------------------------------------------------
        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Before registering, a master held as ParameterData in the DataContext is turned back
        /// into its numeric CAN code and written into TBOX_Master.Text. The box then shows that
        /// number instead of the description until SetMaster or GetMasterDescriptionFromCanCode
        /// converts it back. For example, tableNumber 2 registers "ECAMMaster[2]", "ECAMGap[2]" and
        /// "ECAMMasterIni[2]".
        /// </summary>
        public void InitCommandList(int tableNumber,
                                    ref List<String> commandsList, 
                                    ref Dictionary<String, Control> commandStringToControl)
        {
            Services s = new Services();

            ParameterData data = TBOX_Master.DataContext as ParameterData;
            // With no ParameterData attached, the master text is registered as it stands.
            if (data != null)
            {
                int canCode = ParameterCanDescriptionHandler.CanDescriptionFromParameterData(data);
                TBOX_Master.Text = canCode.ToString();
            }

            s.AddToMessagesList("ECAMMaster[" + tableNumber.ToString() + "]", 
                                     TBOX_Master as Control, 
                                     false,
                                     ref commandsList,
                                     ref commandStringToControl);

            s.AddToMessagesList("ECAMGap[" + tableNumber.ToString() + "]", 
                                     TBOX_Gap as Control, 
                                     false, 
                                     ref commandsList,
                                     ref commandStringToControl);

            s.AddToMessagesList("ECAMMasterIni[" + tableNumber.ToString() + "]",
                                     TBOX_MasterInit as Control,
                                     false,
                                     ref commandsList, 
                                     ref commandStringToControl);
        }


        //
        // Handle the selection changed event for the comboBoxes
        // ------------------------------------------------------------
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_IsInitiated == false)
            {
                return;
            }

            Control control = sender as Control;
            if (control == null)
            {
                return;
            }

            // An empty or "Not supported" choice counts as no edit: the colour goes back to black
            // and the flag for the whole page is set back to "can exit". Any other choice is shown
            // in RoyalBlue as a pending change.
            if ((control as ComboBox).Text == "Not supported" || (control as ComboBox).Text == "")
            {
                control.Foreground = Brushes.Black;
                m_IsCanExitTool = true;
            }
            else
            {
                control.Foreground = Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }
        }

        //
        // Handle the key up actions for the textBoxes
        // ------------------------------------------------------------
        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Tab and LeftShift are used to move focus (Shift+Tab), so they must not mark the
            // field as edited.
            if (e.Key == Key.Tab || e.Key == Key.LeftShift)
            {
                return;
            }

            Control control = sender as Control;
            if (control == null)
            {
                return;
            }

            // A read-only gap box cannot be changed by typing, so its key-ups are ignored.
            if (control.Name == "TBOX_Gap" && this.IsGapReadOnly)
            {
                    return;
            }

            // Any other key-up, even an arrow key, is treated as an edit.
            control.Foreground = Brushes.RoyalBlue;
            m_IsCanExitTool = false;
        }


        #region Properties

        //
        // ------------------------------------------------------------
        public string Axis { get; set; }

        #endregion

        #region Button handlers

        //
        // ------------------------------------------------------------
        public void BTN_CancelChanges_Click()
        {
        }

        //
        // ------------------------------------------------------------
        public void BTN_ApplyChanges_Click()
        {
        }

        //
        // ------------------------------------------------------------
        public void BTN_OffLine_Click()
        {
        }

        #endregion
        
        //
        // ------------------------------------------------------------
        public int MoreData { get; set; }

        //
        // ------------------------------------------------------------
        public void GetMasterDescriptionFromCanCode()
        {
            int canCode = 0;

            // If the text cannot be parsed as a CAN code, for example because it already shows a
            // description, the box is left unchanged.
            try
            {
                canCode = Services.GetIntNumber(TBOX_Master.Text, "Master", true);
            }
            catch
            {
                return;
            }

            ParameterData data = ParameterCanDescriptionHandler.ParameterDataFromCanDescription(canCode);

            // DataContext keeps the ParameterData so that InitCommandList can turn it back into
            // the code, while Text shows its description.
            TBOX_Master.DataContext = data;

            TBOX_Master.Text = data == null ? "" : data.ToString();
        }

        //
        // ------------------------------------------------------------
        private void SetSelectedSourceFromDATAREC_ParameterSelection(DataRecording_ParameterSelection parameterSelection)
        {
            // If nothing is selected in the selector, the current master is kept.
            if (parameterSelection.ParameterData == null)
            {
                return;
            }

            ParameterData canData = new ParameterData();

            // CAN code 0 stands for no master, and the box then reads "No master".
            if (parameterSelection.ParameterData.CANCode == 0)
            {
                canData.ParameterFullData = new ControllerMessagesData();
                canData.ParameterFullData.CANCode = 0;
                canData.ParameterFullData.Mnemonic = "";

                TBOX_Master.DataContext = canData;
                TBOX_Master.Text = "No master";
            }
            else
            {
                // Otherwise the selected parameter and its axis letter are wrapped in a new
                // ParameterData.
                canData.ParameterFullData = parameterSelection.ParameterData;
                canData.ParameterAxis = parameterSelection.AxisLetter;

                if (canData.ParameterFullData.IsArray == ControllerMessagesData.BoolData.True)
                {
                    // Array parameters need an index from 1 to MaxArrayIndex inclusive. With
                    // MaxArrayIndex 8, an index of 0 or 9 shows an error dialog and leaves the
                    // master unchanged.
                    if (parameterSelection.ArrayIndex < 1 || parameterSelection.ArrayIndex > canData.ParameterFullData.MaxArrayIndex)
                    {
                        ModalDialogHandler.Instance.ShowModalWindow(MessBoxShowData.Instance.GetHeaderDescriptionByCode(36),
                                                                    MessBoxShowData.Instance.GetDataDescriptionByCode(101), SelneNia.EDialogTheme.ERROR);
                        return;
                    }
                }

                // For parameters that are not arrays, the selector's index is stored without any
                // check.
                canData.ParameterIndex = parameterSelection.ArrayIndex;

                TBOX_Master.DataContext = canData;
                TBOX_Master.Text = canData.ToString();
                // Blue marks the new master as a user change.
                TBOX_Master.Foreground = Brushes.RoyalBlue;
                m_IsCanExitTool = false;
            }
        }

        //
        // ------------------------------------------------------------
        private void BTN_Select_Click(object sender, RoutedEventArgs e)
        {
            SetSelectedSourceFromDATAREC_ParameterSelection(DATAREC_ParameterSelection);
        }

        //
        // ------------------------------------------------------------
        public void SetMaster()
        {
            // Reverses the conversion done by InitCommandList: the box text is read as a CAN code
            // and replaced by the matching parameter's description, shown in black so it is not
            // marked as an edit. Text that is not a number leaves canCode at 0.
            int canCode = 0;

            int.TryParse(TBOX_Master.Text, out canCode);

            ParameterData data = ParameterCanDescriptionHandler.ParameterDataFromCanDescription(canCode);
            // If no parameter matches the code, both DataContext and Text are cleared so that no
            // stale master remains.
            if (data == null)
            {
                TBOX_Master.DataContext = null;

                TBOX_Master.Text = "";

                TBOX_Master.Foreground = Brushes.Black;

                return;
            }

            TBOX_Master.DataContext = data;

            TBOX_Master.Text = data.ToString();

            TBOX_Master.Foreground = Brushes.Black;
        }

        //
        // ------------------------------------------------------------
        public Boolean IsGapReadOnly
        {
            // When this is read-only, TextBox_KeyUp also ignores the gap box, so the gap is never
            // flagged as edited.
            get {return TBOX_Gap.IsReadOnly; }
            set 
            {
                if (value == true)
                {
                    TBOX_Gap.IsReadOnly = true;
                }
                else
                {
                    TBOX_Gap.IsReadOnly = false;
                }
            }
        }

        //
        // ------------------------------------------------------------
        public String MasterGap
        {
            // Raw gap text with no parsing or validation; setting it changes neither the edit flag
            // nor the colour.
            get { return TBOX_Gap.Text; }
            set { TBOX_Gap.Text = value; }
        }


    }
}
