/*
 * Provides a page for editing a list of point-to-point performance test definitions, held as
 * PtpPerformanceTestData items in LBOX_Tests. Selecting an item copies its name, motion list and
 * start positions into TBOX_TestName and the two child editors, and Add or Update builds a new
 * record from those controls. The list can be reordered, loaded, appended to, or saved through
 * file dialogs and TestListFileHandler. Save Changes writes a fixed file under
 * ApplicationData_Path, and InitTestsList reads that file when the page loads or changes are
 * cancelled. Unsaved state is split between m_IsCanExit and the IsCanExit flags of both child
 * editors, which IsCanExitPage combines before letting the user leave.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SelneNia;
using GeneralServices;
using CynevexPageBaseInterface = GeneralServices.CynevexPageBaseInterface;
using System.Windows.Media;
using GeneralServicesForTools;
using Window = System.Windows.Window;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
using System.IO;

namespace PtpPerformanceLib
{
    /// <summary>
    /// Interaction logic for DefineTests.xaml
    /// </summary>
    public partial class DefineTests : UserControl, CynevexPageBaseInterface
    {
        #region Fields

        /// <summary>
        /// Page-level clean flag: true after loading, saving or cancelling, and false after any
        /// list edit or a key-up once loading has finished.
        /// </summary>
        private bool m_IsCanExit;
        /// <summary>
        /// Becomes true only at the end of UserControl_Loaded, so key-ups before then do not mark
        /// the page dirty.
        /// </summary>
        private bool m_IsInitEnded;
        /// <summary>
        /// True only while LBOX_Tests_SelectionChanged is pushing the selected test into the
        /// controls, or left true if it returns early because the item is not a
        /// PtpPerformanceTestData.
        /// </summary>
        private bool m_IsListSelectionChanged;

        #endregion

        #region Constructor

        public DefineTests()
        {
            InitializeComponent();

            m_IsCanExit = true;
            m_IsInitEnded = false;
            m_IsListSelectionChanged = false;

            // The handler is attached before the buttons are added and clicked, so any event that
            // ClickButton raises reaches TAB_Buttons_Clicked and sets the initial editor
            // visibility.
            TAB_Buttons.ButtonClickedEvent += TAB_Buttons_Clicked;

            // These labels must match the case strings in TAB_Buttons_Clicked exactly.
            TAB_Buttons.AddButton("Start Position");
            TAB_Buttons.AddButton("Motions");

            TAB_Buttons.ClickButton("Start Position");

        }

        #endregion

        #region CynevexPageBaseInterface Implementation

        /// <summary>
        /// Returns true when the page and both child editors are clean, or when the user confirms
        /// leaving without saving. Returns false only if the user answers No. Example: m_IsCanExit
        /// true but the motions editor reports false gives a combined false, so the prompt is
        /// shown.
        /// </summary>
        public bool IsCanExitPage()
        {
            bool isCanExitPage = m_IsCanExit;
            // Dispatcher.Invoke runs the read synchronously on the child control's thread, so the
            // combined value is complete before the check below.
            PTPPERF_AxisTestData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                isCanExitPage &= PTPPERF_AxisTestData.IsCanExit;
            });

            PTPPERF_TestGeneralData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                isCanExitPage &= PTPPERF_TestGeneralData.IsCanExit;
            });

            if (isCanExitPage == false)
            {
                bool isYes = ModalDialogHandler.Instance.ShowModalWindow(
                                                MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.EUiMessBoxCodes_Error),
                                                MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.EUiMessBoxCodes_Confirmation_LeavePageWithoutSaving),
                                                EDialogTheme.INFO,
                                                "Yes",
                                                "No");
                if (isYes == false)
                {
                    return false;
                }

                //Leave page without saving
                isCanExitPage = true;
            }

            return isCanExitPage;
        }

        /// <summary>
        /// Unsaved state for this page is reported through IsCanExitPage, not through this method.
        /// </summary>
        public bool IsDataChanged()
        {
            return false;
        }

        public void Close()
        {
        }

        public bool IsAllowedConnected()
        {
            return true;
        }

        public bool DoShowCommunicationCombo()
        {
            return true;
        }

        public bool DoShowGeneralButtons()
        {
            return true;
        }

        public bool DoShowAxisCombo()
        {
            return false;
        }

        public void AxisChanged(string axis)
        {
        }

        public void ViewChanged(string newView)
        {
        }

        public bool CynevexWindoDoHandleCommunicationError()
        {
            return true;
        }

        #endregion

        #region Events

        #region Button Events

        /// <summary>
        /// Appends a test built from the current controls. The name must be non-empty and must not
        /// match any existing name exactly; the comparison uses string == and so is case-sensitive.
        /// </summary>
        private void BTN_Add_Click(object sender, RoutedEventArgs e)
        {
            if (TBOX_TestName.Text == string.Empty)
            {
                ModalDialogHandler.Instance.ShowModalWindow(
                                                    MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.EUiMessBoxCodes_Error),
                                                    MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.EUiMessBoxCodes_EmptyTestFullName),
                                                    EDialogTheme.INFO);
                return;
            }

            bool isNameExist = IsNameExistInList(TBOX_TestName.Text);
            if (isNameExist)
            {
                ModalDialogHandler.Instance.ShowModalWindow(
                                                    MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.EUiMessBoxCodes_Error),
                                                    MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.EUiMessBoxCodes_UpdatePtpPerformanceTestName),
                                                    EDialogTheme.INFO);
                return;
            }


            SetAllControlsForgroundColor(Brushes.Black);
            PtpPerformanceTestData ptpPerformanceTestData = GetControlsPtpPerformanceTestDataData();
            LBOX_Tests.Items.Add(ptpPerformanceTestData);
            // Selecting the new last item raises LBOX_Tests_SelectionChanged, which pushes the
            // same data back into the controls.
            LBOX_Tests.SelectedIndex = LBOX_Tests.Items.Count - 1;
            m_IsCanExit = false;
        }

        /// <summary>
        /// Replaces the selected test with one built from the controls, at the same index.
        /// </summary>
        private void BTN_Update_Click(object sender, RoutedEventArgs e)
        {
            if (LBOX_Tests.SelectedIndex < 0)
            {
                return;
            }

            int selectedIndex = LBOX_Tests.SelectedIndex;
            PtpPerformanceTestData ptpPerformanceTestData = GetControlsPtpPerformanceTestDataData();

            PtpPerformanceTestData currentItem = (PtpPerformanceTestData)LBOX_Tests.Items[selectedIndex];
            // Uniqueness is checked only when the name changed. Otherwise the item would clash
            // with its own name and could never be updated.
            if (currentItem.m_Name != ptpPerformanceTestData.m_Name)
            {
                bool isNameExist = IsNameExistInList(ptpPerformanceTestData.m_Name);
                if (isNameExist)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(
                                                    MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.EUiMessBoxCodes_Information),
                                                    MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.EUiMessBoxCodes_UpdatePtpPerformanceTestName),
                                                    EDialogTheme.INFO);
                    return;
                }
            }

            LBOX_Tests.Items[selectedIndex] = ptpPerformanceTestData;
            // Reassigning the index keeps the replaced item selected and shown in the editors.
            LBOX_Tests.SelectedIndex = selectedIndex;
            m_IsCanExit = false;
        }

        /// <summary>
        /// Removes the selected test and picks a neighbour to select. Example with [A,B,C]:
        /// deleting index 2 leaves Count 2, which equals the old index, so index 1 (B) is selected.
        /// Deleting index 1 keeps index 1, now C. Deleting index 0 keeps index 0, now B.
        /// </summary>
        private void BTN_Delete_Click(object sender, RoutedEventArgs e)
        {
            if (LBOX_Tests.SelectedIndex < 0)
            {
                return;
            }

            int selectedIndex = LBOX_Tests.SelectedIndex;
            LBOX_Tests.Items.RemoveAt(selectedIndex);
            if (selectedIndex == 0)
            {
                LBOX_Tests.SelectedIndex = 0;
            }
            else if (selectedIndex == LBOX_Tests.Items.Count)
            {
                LBOX_Tests.SelectedIndex = LBOX_Tests.Items.Count - 1;
            }
            else
            {
                LBOX_Tests.SelectedIndex = selectedIndex;
            }
            m_IsCanExit = false;
        }

        /// <summary>
        /// Moves the selected test one place up by removing it and reinserting it. Example: index 3
        /// becomes index 2. The first item cannot move.
        /// </summary>
        private void BTN_MoveUp_Click(object sender, RoutedEventArgs e)
        {
            if (LBOX_Tests.SelectedIndex < 0)
            {
                return;
            }
            if (LBOX_Tests.SelectedIndex == 0)
            {
                return;
            }

            int selectedIndex = LBOX_Tests.SelectedIndex;
            int moveToIndex = selectedIndex - 1;

            // The item is captured before RemoveAt, because removing it clears SelectedItem.
            PtpPerformanceTestData ptpPerformanceTestData = (PtpPerformanceTestData)LBOX_Tests.SelectedItem;
            LBOX_Tests.Items.RemoveAt(selectedIndex);
            LBOX_Tests.Items.Insert(moveToIndex, ptpPerformanceTestData);

            LBOX_Tests.SelectedIndex = moveToIndex;
            m_IsCanExit = false;
        }

        /// <summary>
        /// Mirror of BTN_MoveUp_Click. The last item cannot move down; otherwise index i is
        /// reinserted at i + 1, and that index is valid after the removal.
        /// </summary>
        private void BTN_MoveDown_Click(object sender, RoutedEventArgs e)
        {
            if (LBOX_Tests.SelectedIndex < 0)
            {
                return;
            }
            if (LBOX_Tests.SelectedIndex == LBOX_Tests.Items.Count - 1)
            {
                return;
            }

            int selectedIndex = LBOX_Tests.SelectedIndex;
            int moveToIndex = selectedIndex + 1;

            PtpPerformanceTestData ptpPerformanceTestData = (PtpPerformanceTestData)LBOX_Tests.SelectedItem;
            LBOX_Tests.Items.RemoveAt(selectedIndex);
            LBOX_Tests.Items.Insert(moveToIndex, ptpPerformanceTestData);

            LBOX_Tests.SelectedIndex = moveToIndex;
            m_IsCanExit = false;
        }

        /// <summary>
        /// Replaces the whole list with the contents of a chosen XML file, after the user confirms.
        /// </summary>
        private void BTN_Load_Click(object sender, RoutedEventArgs e)
        {
            bool isYes = ModalDialogHandler.Instance.ShowModalWindow(
                                                MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.EUiMessBoxCodes_Information),
                                                MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.EUiMessBoxCodes_Confirmation_LoadPtpPerformanceTestList),
                                                EDialogTheme.INFO,
                                                "Yes",
                                                "No");

            if (isYes == false)
            {
                return;
            }

            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Xml file|*.xml";

            try
            {
                // A missing settings tag is ignored, so on first use the dialog opens at its
                // default location.
                openFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("CommunicationConnection_Load_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception) { }


            System.Windows.Forms.DialogResult dialogResult = openFileDialog.ShowDialog();
            if (dialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string selectedDir = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
            // The chosen folder is stored so the next Load starts there. Load, Load Append and
            // Save As each use their own settings key.
            SettingsHandler.Instance.SetSettingsData("CommunicationConnection_Load_StartDirectory", selectedDir);

            string fileName = openFileDialog.FileName;

            List<PtpPerformanceTestData> ptpPerformanceTestDataList = TestListFileHandler.ReadListFromFile(fileName);
            // The list is cleared before the null check, so a null result from the reader leaves
            // the list empty.
            LBOX_Tests.Items.Clear();
            if (ptpPerformanceTestDataList != null)
            {
                for (int i = 0; i < ptpPerformanceTestDataList.Count; i++)
                {
                    PtpPerformanceTestData ptpPerformanceTestData = ptpPerformanceTestDataList[i];
                    // Null entries from the file are skipped rather than added.
                    if (ptpPerformanceTestData == null)
                    {
                        continue;
                    }
                    LBOX_Tests.Items.Add(ptpPerformanceTestData);
                }
            }
            LBOX_Tests.SelectedIndex = 0;

            // Only the motions editor is marked clean here.
            PTPPERF_AxisTestData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                PTPPERF_AxisTestData.IsCanExit = true;
            });

        }

        /// <summary>
        /// Adds the tests from a chosen XML file to the end of the current list, without a
        /// confirmation prompt.
        /// </summary>
        private void BTN_LoadAppend_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Xml file|*.xml";

            try
            {
                openFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("CommunicationConnection_LoadAppend_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception) { }


            System.Windows.Forms.DialogResult dialogResult = openFileDialog.ShowDialog();
            if (dialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string selectedDir = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
            SettingsHandler.Instance.SetSettingsData("CommunicationConnection_LoadAppend_StartDirectory", selectedDir);

            string fileName = openFileDialog.FileName;

            List<PtpPerformanceTestData> ptpPerformanceTestDataList = TestListFileHandler.ReadListFromFile(fileName);
            if (ptpPerformanceTestDataList == null)
            {
                return;
            }
            // First pass: validation only. One name clash with an existing item shows an error and
            // aborts before anything is added, so the list is never partly appended. Names are
            // compared only against items already in the list, not against one another.
            foreach (PtpPerformanceTestData ptpPerformanceTestData in ptpPerformanceTestDataList)
            {
                if (ptpPerformanceTestData == null)
                {
                    continue;
                }
                bool isNameExist = IsNameExistInList(ptpPerformanceTestData.m_Name);
                if (isNameExist)
                {
                    ModalDialogHandler.Instance.ShowModalWindow(
                                                        MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.EUiMessBoxCodes_Error),
                                                        MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.EUiMessBoxCodes_LoadPtpPerformanceTestDuplicateName),
                                                        EDialogTheme.INFO);
                    return;

                }
            }
            // Second pass: appends every non-null entry in file order.
            for (int i = 0; i < ptpPerformanceTestDataList.Count; i++)
            {
                PtpPerformanceTestData ptpPerformanceTestData = ptpPerformanceTestDataList[i];
                if (ptpPerformanceTestData == null)
                {
                    continue;
                }
                LBOX_Tests.Items.Add(ptpPerformanceTestData);
            }
            // Selection goes back to the first item, not to the appended ones.
            LBOX_Tests.SelectedIndex = 0;
            m_IsCanExit = false;

            PTPPERF_AxisTestData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                PTPPERF_AxisTestData.IsCanExit = true;
            });
        }

        /// <summary>
        /// Writes the current list, in display order, to a user-chosen XML file, then marks the
        /// page and both editors clean.
        /// </summary>
        private void BTN_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Xml file|*.xml";

            try
            {
                saveFileDialog.InitialDirectory = SettingsHandler.Instance.GetSettingsData("CommunicationConnection_SaveAs_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception) { }

            System.Windows.Forms.DialogResult dialogResult = saveFileDialog.ShowDialog();
            if (dialogResult != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string selectedDir = System.IO.Path.GetDirectoryName(saveFileDialog.FileName);
            SettingsHandler.Instance.SetSettingsData("CommunicationConnection_SaveAs_StartDirectory", selectedDir);

            string fileName = saveFileDialog.FileName;
            List<PtpPerformanceTestData> currItems = new List<PtpPerformanceTestData>();
            // The typed foreach casts each ListBox item to PtpPerformanceTestData, and WriteList
            // receives these items in display order.
            foreach (PtpPerformanceTestData ptpPerformanceTestData in LBOX_Tests.Items)
            {
                currItems.Add(ptpPerformanceTestData);
            }

            TestListFileHandler.WriteList(currItems, fileName);

            m_IsCanExit = true;
            PTPPERF_AxisTestData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                PTPPERF_AxisTestData.IsCanExit = true;
            });
            PTPPERF_TestGeneralData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                PTPPERF_TestGeneralData.IsCanExit = true;
            });

        }

        /// <summary>
        /// Discards unsaved edits by reloading the list from the fixed application-data file, then
        /// clears all dirty flags.
        /// </summary>
        private void BTN_CancelChanges_Click(object sender, RoutedEventArgs e)
        {
            InitTestsList();
            m_IsCanExit = true;
            PTPPERF_AxisTestData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                PTPPERF_AxisTestData.IsCanExit = true;
            });
            PTPPERF_TestGeneralData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                PTPPERF_TestGeneralData.IsCanExit = true;
            });
        }

        /// <summary>
        /// Writes the list to the same fixed path that InitTestsList reads, so a later Cancel
        /// Changes or page load returns this saved state.
        /// </summary>
        private void BTN_SaveChanges_Click(object sender, RoutedEventArgs e)
        {
            List<PtpPerformanceTestData> currItems = new List<PtpPerformanceTestData>();
            foreach (PtpPerformanceTestData ptpPerformanceTestData in LBOX_Tests.Items)
            {
                currItems.Add(ptpPerformanceTestData);
            }
            TestListFileHandler.WriteList(currItems, GeneralServicesForTools.SettingsHandler.Instance.GetSettingsData("ApplicationData_Path") + "\\" + "PtpPerformanceTestList" + ".xml");

            m_IsCanExit = true;
            PTPPERF_AxisTestData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                PTPPERF_AxisTestData.IsCanExit = true;
            });
            PTPPERF_TestGeneralData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                PTPPERF_TestGeneralData.IsCanExit = true;
            });

        }

        #endregion

        #region Other Events

        /// <summary>
        /// A key-up after loading marks the page dirty. If it happens while a selection change is
        /// being applied, or after one that ended early, all three flags are reset to clean
        /// instead.
        /// </summary>
        private void TBOX_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (m_IsInitEnded)
            {
                m_IsCanExit = false;
            }
            if (m_IsListSelectionChanged)
            {
                m_IsCanExit = true;
                PTPPERF_AxisTestData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                {
                    PTPPERF_AxisTestData.IsCanExit = true;
                });
                PTPPERF_TestGeneralData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                {
                    PTPPERF_TestGeneralData.IsCanExit = true;
                });
            }
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Pushes one test into the editors: name into the text box, motion list into the motions
        /// editor, start positions into the start-position editor.
        /// </summary>
        private void SetTestDataToControls(PtpPerformanceTestData ptpPerformanceTestData)
        {
            TBOX_TestName.Text = ptpPerformanceTestData.m_Name;
            PTPPERF_AxisTestData.SetTestAxisDataList(ptpPerformanceTestData.m_MotionDataList);
            PTPPERF_TestGeneralData.SetStartPositionData(ptpPerformanceTestData.m_StartPositionDataList);
        }

        /// <summary>
        /// Clears the list and reloads it from the fixed file under ApplicationData_Path.
        /// </summary>
        private void InitTestsList()
        {
            LBOX_Tests.Items.Clear();
            string applicationDataPath = "";
            try
            {
                applicationDataPath = GeneralServicesForTools.SettingsHandler.Instance.GetSettingsData("ApplicationData_Path");
            }
            catch
            {
                return;
            }

            List<PtpPerformanceTestData> ptpPerformanceTestDataList = null;
            try
            {
                ptpPerformanceTestDataList = TestListFileHandler.ReadListFromFile(applicationDataPath + "\\" + "PtpPerformanceTestList" + ".xml");
            }
            catch
            {
                ModalDialogHandler.Instance.ShowModalWindow(
                                                MessBoxShowData.Instance.GetHeaderDescriptionByCode((int)MessBoxShowData.HeaderEnumCodes.EUiMessBoxCodes_Error),
                                                MessBoxShowData.Instance.GetDataDescriptionByCode((int)MessBoxShowData.DataEnumCodes.EUiMessBoxCodes_NoPtpPerformanceTestList),
                                                EDialogTheme.INFO);
                return;
            }

            if (ptpPerformanceTestDataList == null)
            {
                return;
            }

            foreach (PtpPerformanceTestData ptpPerformanceTestData in ptpPerformanceTestDataList)
            {
                if (ptpPerformanceTestData == null)
                {
                    continue;
                }
                LBOX_Tests.Items.Add(ptpPerformanceTestData);
            }

            // Selecting index 0 raises the selection handler, which fills the editors from the
            // first test.
            LBOX_Tests.SelectedIndex = 0;
        }

        private void SetAllControlsForgroundColor(Brush color)
        {

        }

        /// <summary>
        /// Builds a new record from the current control values without touching the list. Add and
        /// Update decide where it goes.
        /// </summary>
        private PtpPerformanceTestData GetControlsPtpPerformanceTestDataData()
        {
            PtpPerformanceTestData ptpPerformanceTestData = new PtpPerformanceTestData()
            {
                m_Name = TBOX_TestName.Text,
                m_MotionDataList = PTPPERF_AxisTestData.GetTestAxisDataList(),
                m_StartPositionDataList = PTPPERF_TestGeneralData.GetStartPositionData()
            };
            return ptpPerformanceTestData;
        }

        #endregion


        #region Start/Stop Events Handler

        /// <summary>
        /// On load, fills the list and then marks both editors clean, clearing any dirty state they
        /// hold after the first item is pushed into them.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitTestsList();

            PTPPERF_AxisTestData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                PTPPERF_AxisTestData.IsCanExit = true;
            });
            PTPPERF_TestGeneralData.Dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
            {
                PTPPERF_TestGeneralData.IsCanExit = true;
            });

            // Set last, so key-ups raised during loading do not mark the page dirty.
            m_IsInitEnded = true;
        }

        #endregion

        /// <summary>
        /// Applies the newly selected test to the editors. An index of -1, for example while the
        /// list is being cleared, is ignored.
        /// </summary>
        private void LBOX_Tests_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (LBOX_Tests.SelectedIndex < 0)
            {
                return;
            }

            // Raised only around SetTestDataToControls, so TBOX_KeyUp can tell that editing is
            // under way.
            m_IsListSelectionChanged = true;

            PtpPerformanceTestData ptpPerformanceTestData = LBOX_Tests.SelectedItem as PtpPerformanceTestData;
            if (ptpPerformanceTestData == null)
            {
                return;
            }

            SetTestDataToControls(ptpPerformanceTestData);
            SetAllControlsForgroundColor(Brushes.Black);

            m_IsListSelectionChanged = false;

        }

        /// <summary>
        /// Linear search by exact, case-sensitive name. The typed foreach casts every item, so the
        /// list must hold only PtpPerformanceTestData.
        /// </summary>
        private bool IsNameExistInList(string name)
        {
            foreach (PtpPerformanceTestData ptpPerformanceTestData in LBOX_Tests.Items)
            {
                if (ptpPerformanceTestData.m_Name == name)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a new List on every call, holding the same item objects as the ListBox in
        /// display order.
        /// </summary>
        public List<PtpPerformanceTestData> TestsList
        {
            get
            {
                List<PtpPerformanceTestData> ptpPerformanceTestDataList = new List<PtpPerformanceTestData>();

                foreach (object obj in LBOX_Tests.Items)
                {
                    ptpPerformanceTestDataList.Add((PtpPerformanceTestData)obj);
                }
                return ptpPerformanceTestDataList;
            }
        }

        /// <summary>
        /// Shows one editor and collapses the other, depending on the clicked button's text. An
        /// unknown text leaves the visibility unchanged.
        /// </summary>
        private void TAB_Buttons_Clicked(object sender, SimpleEvent_EventArgs e)
        {
            switch (e.Message)
            {
                case "Start Position":
                    PTPPERF_TestGeneralData.Visibility = Visibility.Visible;
                    PTPPERF_AxisTestData.Visibility = Visibility.Collapsed;
                    break;
                case "Motions":
                    PTPPERF_TestGeneralData.Visibility = Visibility.Collapsed;
                    PTPPERF_AxisTestData.Visibility = Visibility.Visible;
                    break;
                default:
                    break;
            }
        }
    }
}
