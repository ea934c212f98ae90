/*
 * Lets the user choose whether controller message data comes from the live connection or from
 * message files on disk, and exposes the result through CurrentControllerMessagesDataContainer.
 * Choosing offline fills a product combo box from the product name table, then fills a version
 * combo box from the numeric subfolders of that product's folder. Selecting a version loads that
 * folder's ControllerMessagesList.xml into a new container. Choosing connected clears and disables
 * both lists and takes the container singleton when a connection exists. Outcomes are reported to
 * listeners through SimpleEvent events, and exceptions are shown in modal dialogs rather than
 * rethrown.
 */
using System;

namespace SelneNia
{
    using System.Windows;
    using System.Windows.Controls;

    using GeneralServicesForTools;
    using System.IO;
   

    public partial class WorkWithOfflineAboutFile : UserControl
    {
        public WorkWithOfflineAboutFile()
        {
            InitializeComponent();
        }

        #region Events

        /// <summary>
        /// Each of these three events carries a message text. They are raised when the selected
        /// product has no folder, when that folder has no subfolders, or when the loaded file
        /// yields no CAN code entries.
        /// </summary>
        public event SimpleEvent ProductNotFoundEvent;
        public event SimpleEvent NoVersionFoundForProductFoundEvent;
        public event SimpleEvent NoDataFoundForProductVersionEvent;
        /// <summary>
        /// The mode events are raised before the lists are cleared, so listeners run while the old
        /// list contents still exist.
        /// </summary>
        public event SimpleEvent WorkConnectSetEvent;
        public event SimpleEvent WorkOfflineSetEvent;
        /// <summary>
        /// Raised only in offline mode after a version selection with a non-empty version list,
        /// once the container has been replaced. The replacement may be null.
        /// </summary>
        public event SimpleEvent AboutFileDataReceivedEvent;

        #endregion Events

        #region Public Functions

        #region Properties

        /// <summary>
        /// Holds either the connection-side singleton or a container freshly loaded from an offline
        /// file. Readers must allow for null, which GetAboutData returns when the version text does
        /// not parse or an exception occurs.
        /// </summary>
        public ControllerMessagesDataContainer CurrentControllerMessagesDataContainer { get; set; }

        /// <summary>
        /// IsChecked is a nullable bool, so comparing with true maps null to false. Setting true on
        /// an unchecked button raises its Checked handler.
        /// </summary>
        public bool WorkConnected
        {
            get { return RADIO_CompileConnected.IsChecked == true; }
            set { RADIO_CompileConnected.IsChecked = value; }
        }

        #endregion Properties

        #region Control Events

        // fires if the work connected radio button is clicked
        private void RADIO_CompileConnected_Checked(object sender, RoutedEventArgs e)
        {
            if (WorkConnectSetEvent != null)
            {
                WorkConnectSetEvent(this, new SimpleEvent_EventArgs());
            }

            // Both lists are emptied and disabled, because connected mode does not use a file
            // chosen from them.
            ClearAboutFileSelection();
            CBOX_ProductsList.IsEnabled = false;
            CBOX_VersionsForProductList.IsEnabled = false;

            int t_currentConnectionIndex = Communication.ConnHandlerList.Instance.CurrentConnectionIndex;
            Communication.CommHandler t_currentConnection = Communication.ConnHandlerList.Instance.GetConnection(t_currentConnectionIndex);

            // With no current connection, the property keeps whatever value it held before.
            if (t_currentConnection == null)
            {
                return;
            }

            CurrentControllerMessagesDataContainer = ControllerMessagesDataContainer.Instance;
        }

        // fires if the work offline radio button is clicked.
        private void RADIO_CompileOffline_Checked(object sender, RoutedEventArgs e)
        {
            if (WorkOfflineSetEvent != null)
            {
                WorkOfflineSetEvent(this, new SimpleEvent_EventArgs());
            }

            // Clearing first means the product and version lists are rebuilt from scratch.
            ClearAboutFileSelection();
            SelectToWorkOffLine(CBOX_ProductsList, CBOX_VersionsForProductList);
            CBOX_ProductsList.IsEnabled = true;
            CBOX_VersionsForProductList.IsEnabled = true;
            CBOX_ProductsList.SelectedIndex = 0;
        }

        // fires if the combobox that holds the products list is changed.
        private void CBOX_ProductsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing or filling the lists also raises SelectionChanged. This guard keeps that
            // from reaching the file system while in connected mode.
            if (RADIO_CompileOffline.IsChecked == false)
            {
                return;
            }

            InitVersionsForSelectedProduct(CBOX_ProductsList, CBOX_VersionsForProductList);
        }

        // fires if the combobox that holds the version list is changed.
        private void CBOX_VersionsForProductList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (RADIO_CompileOffline.IsChecked == false)
            {
                return;
            }

            // Each version change replaces the container with one loaded from disk before
            // listeners are told.
            CurrentControllerMessagesDataContainer = GetAboutData(CBOX_ProductsList, CBOX_VersionsForProductList);

            if (CBOX_VersionsForProductList.Items.Count > 0)
            {
                if (RADIO_CompileOffline.IsChecked == true && AboutFileDataReceivedEvent != null)
                {
                    AboutFileDataReceivedEvent(this, new SimpleEvent_EventArgs());
                }
            }
        }

        #endregion Control Events

        /// <summary>
        /// The product names always go into CBOX_ProductsList through InitProductsList, while
        /// selection and enabling use the passed combo boxes. Any exception is shown in an error
        /// dialog, and the lists stay as far as they got.
        /// </summary>
        public void SelectToWorkOffLine(ComboBox productComboBox, ComboBox versionsForProductComboBox)
        {
            try
            {
                // create the product list.
                InitProductsList();
                productComboBox.IsEnabled = true;
                // Setting SelectedIndex raises the product SelectionChanged handler, which in
                // offline mode already builds the version list. The explicit call below builds it
                // again.
                productComboBox.SelectedIndex = 0;
                versionsForProductComboBox.IsEnabled = true;

                // create the versions list 
                InitVersionsForSelectedProduct(productComboBox, versionsForProductComboBox);

                // set the first selected versions list
                if (versionsForProductComboBox.Items.Count > 0)
                {
                    versionsForProductComboBox.SelectedIndex = 0;
                }
            }
            catch (Exception exception)
            {
                ModalDialogHandler.Instance.ShowModalWindow(
                    MessBoxShowData.Instance.GetHeaderDescriptionByCode(4),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(16) + "\r\n" + exception.Message,
                    EDialogTheme.ERROR);
            }
        }

        #endregion Public Functions

        #region Private Functions

        // clears the products and versions lists.
        private void ClearAboutFileSelection()
        {
            CBOX_ProductsList.Items.Clear();
            CBOX_VersionsForProductList.Items.Clear();
        }

        // init the versions for the product list.
        public void InitVersionsForSelectedProduct(ComboBox productComboBox, ComboBox versionsForProductComboBox)
        {
            try
            {
                versionsForProductComboBox.Items.Clear();

                // With no product selected, for example right after the lists were cleared, the
                // version list stays empty.
                if (productComboBox.SelectedIndex < 0)
                {
                    return;
                }

                // The product name is used as a folder path relative to the process's current
                // directory.
                string t_product = (string)productComboBox.SelectedItem;

                if (!Directory.Exists(t_product))
                {
                    if (ProductNotFoundEvent != null)
                    {
                        ProductNotFoundEvent(
                            this, 
                            new SimpleEvent_EventArgs(Properties.SelneNia_Strings.Default.WorkWithOfflineAbount_ProductNotFound));
                    }

                    return;
                }

                // Each subfolder is a candidate version, named as the version number times 1000.
                string[] t_verionsForProduct = Directory.GetDirectories(t_product);

                if (t_verionsForProduct.Length == 0)
                {
                    if (NoVersionFoundForProductFoundEvent != null)
                    {
                        NoVersionFoundForProductFoundEvent(
                            this, 
                            new SimpleEvent_EventArgs(Properties.SelneNia_Strings.Default.WorkWithOfflineAbount_VersionNotFound));
                    }

                    return;
                }

                foreach (string t_str in t_verionsForProduct)
                {
                    string t_directoryName = t_str;

                    // Only the text after the last backslash is parsed. For example, a path ending
                    // in \1500 gives 1500, which is divided by 1000 and listed as 1.500.
                    int t_backSlashLoc = t_directoryName.LastIndexOf("\\");
                    if (t_backSlashLoc >= 0)
                    {
                        t_directoryName = t_directoryName.Substring(t_backSlashLoc + 1);
                    }

                    double t_version;
                    bool t_isVersion = Double.TryParse(t_directoryName, out t_version);
                    // A folder whose name is not a number is skipped, and the scan goes on with
                    // the remaining folders.
                    if (t_isVersion == false)
                    {
                        continue;
                    }

                    t_version = t_version / 1000;
                    versionsForProductComboBox.Items.Add(t_version.ToString("F03"));
                }

                // Selecting index 0 raises the version SelectionChanged handler, which loads that
                // version's file in offline mode. If no folder name parsed, the list is empty at
                // this point.
                versionsForProductComboBox.SelectedIndex = 0;
            }
            catch (Exception exception)
            {
                ModalDialogHandler.Instance.ShowModalWindow(
                    MessBoxShowData.Instance.GetHeaderDescriptionByCode(4),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(17) + "\r\n" + exception.Message,
                    EDialogTheme.ERROR);
            }
        }

        // collects the data from the set data file into a ControllerMessagesDataContainer
        public ControllerMessagesDataContainer GetAboutData(ComboBox productComboBox, ComboBox versionsForProductComboBox)
        {
            try
            {
                ControllerMessagesDataHandler t_readOffLineFilesService = new ControllerMessagesDataHandler();
                string t_versionStr = (string)versionsForProductComboBox.SelectedItem;

                double t_version;
                bool t_isGoodVersion = Double.TryParse(t_versionStr, out t_version);

                // A missing or non-numeric selection, including null when nothing is selected,
                // returns null without raising any event.
                if (t_isGoodVersion == false)
                {
                    return null;
                }

                // This reverses the display scaling. The listed text 1.500 parses to 1.5, and 1.5
                // × 1000 gives 1500, so the file read is ControllerMessagesList.xml inside the
                // product folder's 1500 subfolder.
                t_version = t_version * 1000;
                string fileName =
                    (string)productComboBox.SelectedItem + "\\" + t_version.ToString() + "\\ControllerMessagesList.xml";

                ControllerMessagesDataContainer t_controllerMessagesDataContainer = new ControllerMessagesDataContainer();

                // Load failures are swallowed here, so a file that is missing or unreadable
                // surfaces only if it leaves the container without entries, via
                // NoDataFoundForProductVersionEvent.
                try
                {
                    t_readOffLineFilesService.InitCommandsList(fileName, t_controllerMessagesDataContainer);
                }
                catch
                {
                    // fail silently.
                }

                if (t_controllerMessagesDataContainer.CanCodeToData.Count == 0)
                {
                    if (NoDataFoundForProductVersionEvent != null)
                    {
                        NoDataFoundForProductVersionEvent(
                            this, 
                            new SimpleEvent_EventArgs(Properties.SelneNia_Strings.Default.WorkWithOfflineAbount_NoDataForProductVersion));
                    }
                }

                // The container is returned even when empty, so callers receive a non-null object
                // after the no-data event.
                return t_controllerMessagesDataContainer;
            }
            catch (Exception exception)
            {
                ModalDialogHandler.Instance.ShowModalWindow(
                    MessBoxShowData.Instance.GetHeaderDescriptionByCode(4),
                    MessBoxShowData.Instance.GetDataDescriptionByCode(18) + "\r\n" + exception.Message,
                    EDialogTheme.INFO);
                return null;
            }
        }

        /// <summary>
        /// With no name table, the current list is left untouched. Otherwise the list is refilled
        /// with the table's keys in enumeration order.
        /// </summary>
        public void InitProductsList()
        {
            if (ProductsContainer.Instance.ProductNameToId == null)
            {
                return;
            }

            CBOX_ProductsList.Items.Clear();

            foreach (string t_productName in ProductsContainer.Instance.ProductNameToId.Keys)
            {
                CBOX_ProductsList.Items.Add(t_productName);
            }
        }

        #endregion Private Functions

    }
}
