using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using GeneralServicesForTools;
using System.IO;

namespace DataRecordingLibrary
{
    /// <summary>
    /// Interaction logic for TemplateGraphicFileHandler.xaml
    /// </summary>
    public partial class TemplateGraphicFileHandler : UserControl
    {
        /// <summary>
        /// Reads the two saved check box choices and sets the enabled state of the file controls to
        /// match. Setting IsChecked here also raises the Checked handler when the value is true,
        /// which writes and saves the same setting again.
        /// </summary>
        public TemplateGraphicFileHandler()
        {
            InitializeComponent();

            string isUseGraphFileChecked = "";

            try
            {
                // Any failure to read the setting is treated as "false". A stored value that
                // bool.TryParse cannot read also ends up false, so the panel always starts in a
                // defined state.
                isUseGraphFileChecked = SettingsHandler.Instance.GetSettingsData("DataRecording_IsUseGraphFromFileChecked");
            }
            catch (Exception)
            {
                isUseGraphFileChecked = "false";
            }

            bool useGraphFile = false;

            // set the value only using the current setting. If the setting dosent exists then, useGraphFile will be false and the "try" wont work.
            bool.TryParse(isUseGraphFileChecked, out useGraphFile);

            CHECK_UseGraphFromFile.IsChecked = useGraphFile;

            //update the lock of the controls
            if (useGraphFile)
            {
                CHECK_ShowAlsoDataFromFile.IsEnabled = true;
                TBOX_GraphFile.IsEnabled = true;
                BTN_BrowseGraphFile.IsEnabled = true;
            }
            else
            {
                // Without the graph file option, the secondary check box, the path box and the
                // browse button stay disabled. This matches what the Unchecked handler does.
                CHECK_ShowAlsoDataFromFile.IsEnabled = false;
                TBOX_GraphFile.IsEnabled = false;
                BTN_BrowseGraphFile.IsEnabled = false;
            }
            
            //now also update the "show also graph from file" check box
            //first update the settings value
            string DataRecording_ShowAlsoDataFromFile = "";
            try
            {
                DataRecording_ShowAlsoDataFromFile = SettingsHandler.Instance.GetSettingsData("DataRecording_ShowAlsoDataFromFile");
            }
            catch (Exception)
            {
                DataRecording_ShowAlsoDataFromFile = "false";
            }

            bool showAlsoDataFromFile = false;

            // set the value only using the current setting. If the setting dosent exists then, useGraphFile will be false and the "try" wont work.
            bool.TryParse(DataRecording_ShowAlsoDataFromFile, out showAlsoDataFromFile);

            // This is set after the enabled state is decided, so a saved "true" is shown even
            // while the box is disabled. IsShowAlsoDataFromFile still returns false in that case.
            CHECK_ShowAlsoDataFromFile.IsChecked = showAlsoDataFromFile;


        }

        private void BTN_BrowseGraphFile_Click(object sender, RoutedEventArgs e)
        {

            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();

            ofd.Filter = "Graph file|*.agf";
            // Only a missing settings tag is ignored, and the dialog then opens in its default
            // folder. Any other exception from the settings read propagates to the click.
            try
            {
                ofd.InitialDirectory = SettingsHandler.Instance.GetSettingsData("TemplateGraphicFileHandler_BrowseGraphFile_StartDirectory");
            }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception)
            {
            }           
           

            System.Windows.Forms.DialogResult result = ofd.ShowDialog();
            // A cancelled dialog leaves the text box and both settings untouched.
            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            string directoryName = System.IO.Path.GetDirectoryName(ofd.FileName);

            // The chosen file's folder is remembered so the next browse starts there. For example,
            // choosing C:\data\run1.agf stores C:\data.
            SettingsHandler.Instance.SetSettingsData("TemplateGraphicFileHandler_BrowseGraphFile_StartDirectory", directoryName);
            TBOX_GraphFile.Text = ofd.FileName;

            //also save the path in the settings
            SettingsHandler.Instance.SetSettingsData("DataRecording_GraphicFile", TBOX_GraphFile.Text);
        }

        public string TemplateFilePath
        {
            get { return TBOX_GraphFile.Text; }
            set { TBOX_GraphFile.Text = value; }
        }

        public bool IsUseGraphFromFile
        {
            get { return CHECK_UseGraphFromFile.IsChecked??false; }
            set { CHECK_UseGraphFromFile.IsChecked = value; }
        }

        public bool IsShowAlsoDataFromFile
        {
            // This returns true only when both boxes are ticked, so a stale "show also" tick has
            // no effect once the graph file option is off.
            get { return (CHECK_UseGraphFromFile.IsChecked??false) && (CHECK_ShowAlsoDataFromFile.IsChecked ?? false); }            
        }

        /// <summary>
        /// This function indicate to the template graphic file handler if he is on instend (IsBrowseButtonDown=true) or on extended mode when the browse button is press and there is place to look at.
        /// In this case we have change the place of some control so we can see the browse button.
        /// Also this function is set some controls invisible if we are low on space.
        /// </summary>
        public bool IsBrowseButtonDown
        {
            // Only true moves controls. Setting false does not undo a move, and setting true twice
            // shifts the check box, label and text box down by another 50 each time, because those
            // offsets are relative to the current position.
            set
            {
                // Change place of controls if on "full extended" mode
                if (value == true)
                {
                    // The button gets absolute coordinates, so a repeated call leaves it in place.
                    // The text box moves right by 5 relative to its current spot, so it goes from
                    // 80 to 85 on the first call.
                    Canvas.SetTop(BTN_BrowseGraphFile, 105);
                    Canvas.SetLeft(BTN_BrowseGraphFile, 445);

                    double top = Canvas.GetTop(CHECK_UseGraphFromFile);
                    Canvas.SetTop(CHECK_UseGraphFromFile, top + 50);
                    Canvas.SetLeft(CHECK_UseGraphFromFile, 10);

                    top = Canvas.GetTop(LABLE_GraphFile);
                    Canvas.SetTop(LABLE_GraphFile, top + 50);
                    Canvas.SetLeft(LABLE_GraphFile, 5);


                    top = Canvas.GetTop(TBOX_GraphFile);
                    Canvas.SetTop(TBOX_GraphFile, top + 50);

                    double left = Canvas.GetLeft(TBOX_GraphFile);
                    Canvas.SetLeft(TBOX_GraphFile, left + 5);
                }                
            }            
        }

        private void CHECK_UseGraphFromFile_Checked(object sender, RoutedEventArgs e)
        {
            // Each toggle is saved right away, so the choice survives a restart without an
            // explicit save step.
            SettingsHandler.Instance.SetSettingsData("DataRecording_IsUseGraphFromFileChecked", "true");
            SettingsHandler.Instance.Save();

            CHECK_ShowAlsoDataFromFile.IsEnabled = true;
            TBOX_GraphFile.IsEnabled = true;
            BTN_BrowseGraphFile.IsEnabled = true;
        }

        private void CHECK_UseGraphFromFile_Unchecked(object sender, RoutedEventArgs e)
        {
            SettingsHandler.Instance.SetSettingsData("DataRecording_IsUseGraphFromFileChecked", "false");
            SettingsHandler.Instance.Save();

            CHECK_ShowAlsoDataFromFile.IsEnabled = false;
            TBOX_GraphFile.IsEnabled = false;
            BTN_BrowseGraphFile.IsEnabled = false;
        }

        private void CHECK_ShowAlsoDataFromFile_Checked(object sender, RoutedEventArgs e)
        {
            SettingsHandler.Instance.SetSettingsData("DataRecording_ShowAlsoDataFromFile", "true");
            SettingsHandler.Instance.Save();
        }

        private void CHECK_ShowAlsoDataFromFile_Unchecked(object sender, RoutedEventArgs e)
        {
            SettingsHandler.Instance.SetSettingsData("DataRecording_ShowAlsoDataFromFile", "false");
            SettingsHandler.Instance.Save();
        }


    }
}
