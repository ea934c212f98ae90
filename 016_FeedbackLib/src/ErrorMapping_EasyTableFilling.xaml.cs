/*
 * Panel holding the first- and second-encoder start and end values and a value to fill. Its Fill
 * button only raises FillSelectedTableRangePressedEvent, and the subscriber reads the texts
 * through the read-only properties. The boxes are loaded from the application settings each time
 * IsWithSecondEncoder is set and are saved back only when Close is called. WriteEasyFillingData
 * and ReadEasyFillingData let the XML file handler save and restore the same five texts inside an
 * EasyTableFilling element.
 */
using System.Xml;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using GeneralServicesForTools;
using SelneNia;
using UIDataControlsInteractionWithController;
using StatusesLibrary;

namespace FeedbackLib
{
    public partial class ErrorMapping_EasyTableFilling : UserControl
    {
        public event SimpleEvent FillSelectedTableRangePressedEvent = null;

        /// <summary>
        /// Decides whether the second-encoder boxes are loaded from and saved to settings, and
        /// whether their canvas is shown.
        /// </summary>
        bool m_IsWithSecondEncoder;

        public ErrorMapping_EasyTableFilling()
        {
            InitializeComponent();
            // Hiding the root canvas hides every box and the button; setting IsWithSecondEncoder
            // changes only the inner canvases, not this one.
            EasyTable.Visibility = Visibility.Hidden;
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {}


        /// <summary>
        /// Each key missing from the settings falls back to "0", and other exceptions from the
        /// settings store are not caught. With the flag off, the second-encoder boxes keep whatever
        /// text they had.
        /// </summary>
        private void GetValuesFromSettings()
        {
            try { TBOX_FirstEncoderStart.Text = SettingsHandler.Instance.GetSettingsData("ErrorMapping_EasyFilling_FirstEncoderStart"); }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception){ TBOX_FirstEncoderStart.Text = "0";}
            try { TBOX_FirstEncoderEnd.Text = SettingsHandler.Instance.GetSettingsData("ErrorMapping_EasyFilling_FirstEncoderEnd"); }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception){ TBOX_FirstEncoderEnd.Text = "0";}
            if (IsWithSecondEncoder)
            {
                try { TBOX_SecondEncoderStart.Text = SettingsHandler.Instance.GetSettingsData("ErrorMapping_EasyFilling_SecondEncoderStart"); }
                catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception){ TBOX_SecondEncoderStart.Text = "0";}
                try { TBOX_SecondEncoderEnd.Text = SettingsHandler.Instance.GetSettingsData("ErrorMapping_EasyFilling_SecondEncoderEnd"); }
                catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception){ TBOX_SecondEncoderEnd.Text = "0";}
            }
            try { TBOX_ValueToFill.Text = SettingsHandler.Instance.GetSettingsData("ErrorMapping_EasyFilling_ValueToFill"); }
            catch (CynevexXmlHandler.CynevexXmlHandler_TagNotFound_Exception){ TBOX_ValueToFill.Text = "0";}
        }

        /// <summary>
        /// Empty boxes are not written, so clearing a box keeps the previously stored value for the
        /// next session.
        /// </summary>
        private void SetValuesToSettings()
        {
            if (TBOX_FirstEncoderStart.Text != "")
                SettingsHandler.Instance.SetSettingsData("ErrorMapping_EasyFilling_FirstEncoderStart", TBOX_FirstEncoderStart.Text);
            if (TBOX_FirstEncoderEnd.Text != "")
                SettingsHandler.Instance.SetSettingsData("ErrorMapping_EasyFilling_FirstEncoderEnd", TBOX_FirstEncoderEnd.Text);
            if (IsWithSecondEncoder)
            {
                if (TBOX_SecondEncoderStart.Text != "")
                    SettingsHandler.Instance.SetSettingsData("ErrorMapping_EasyFilling_SecondEncoderStart", TBOX_SecondEncoderStart.Text);
                if (TBOX_SecondEncoderEnd.Text != "")
                    SettingsHandler.Instance.SetSettingsData("ErrorMapping_EasyFilling_SecondEncoderEnd", TBOX_SecondEncoderEnd.Text);
            }
            if (TBOX_ValueToFill.Text != "")
                SettingsHandler.Instance.SetSettingsData("ErrorMapping_EasyFilling_ValueToFill", TBOX_ValueToFill.Text);
        }

        public bool IsWithSecondEncoder
        {
            get { return m_IsWithSecondEncoder; }
            set
            {
                // The flag is stored before loading because GetValuesFromSettings reads it. Each
                // set reloads the settings and replaces anything typed since the last Close.
                m_IsWithSecondEncoder = value;
                GetValuesFromSettings();
                // With the second encoder shown, the fill canvas moves 300 units right (300 to
                // 600) and the underline grows by the same 300 (485 to 785). The off values match
                // the XAML defaults.
                if (value == true)
                {
                    CANVAS_SecondEncoder.Visibility = Visibility.Visible;
                    Canvas.SetLeft(CANVAS_FillTable, 600);
                    BORDER_UnderLine.Width = 785;
                }
                else
                {
                    CANVAS_SecondEncoder.Visibility = Visibility.Hidden;
                    Canvas.SetLeft(CANVAS_FillTable, 300);
                    BORDER_UnderLine.Width = 485;
                }
            }
        }

        private void BTN_FillSelectedTableRange_Click(object sender, RoutedEventArgs e)
        {
            if (FillSelectedTableRangePressedEvent != null)
                FillSelectedTableRangePressedEvent(this, new SimpleEvent_EventArgs());
        }

        public void Close()
        {
            // This is the only place the texts are saved to settings.
            SetValuesToSettings();
        }

        //=== Save and read easy filling parameters from file =============
        public void WriteEasyFillingData(XmlTextWriter textWriter)
        {
            // All five values are written whatever IsWithSecondEncoder is, so a file always
            // carries second-encoder texts. The double tab nests them one level under
            // EasyTableFilling.
            textWriter.WriteWhitespace("\r\n\t\t");                     //------                              
            textWriter.WriteStartElement("FirstEncoderStart");
            textWriter.WriteString(TBOX_FirstEncoderStart.Text);
            textWriter.WriteEndElement();                               //FirstEncoderStart end. 
            textWriter.WriteWhitespace("\r\n\t\t");                     //------                              
            textWriter.WriteStartElement("FirstEncoderEnd");
            textWriter.WriteString(TBOX_FirstEncoderEnd.Text);
            textWriter.WriteEndElement();                               //FirstEncoderEnd end. 

            textWriter.WriteWhitespace("\r\n\t\t");                     //------                              
            textWriter.WriteStartElement("SecondEncoderStart");
            textWriter.WriteString(TBOX_SecondEncoderStart.Text);
            textWriter.WriteEndElement();                               //SecondEncoderStart end. 
            textWriter.WriteWhitespace("\r\n\t\t");                     //------                              
            textWriter.WriteStartElement("SecondEncoderEnd");
            textWriter.WriteString(TBOX_SecondEncoderEnd.Text);
            textWriter.WriteEndElement();                               //SecondEncoderEnd end. 

            textWriter.WriteWhitespace("\r\n\t\t");                     //------                              
            textWriter.WriteStartElement("ValueToFill");
            textWriter.WriteString(TBOX_ValueToFill.Text);
            textWriter.WriteEndElement();                               //ValueToFill end. 
        }

        public void ReadEasyFillingData(XmlNode node)
        {
            // Every child is cast to XmlElement, so the node must contain only elements; any other
            // child type throws, which ReadFromFile catches. Unknown names are ignored, and a
            // missing element leaves its box unchanged.
            foreach (XmlElement xmlElement in node.ChildNodes)
            {
                if (xmlElement.Name == "FirstEncoderStart")
                    TBOX_FirstEncoderStart.Text = xmlElement.InnerText;
                else if (xmlElement.Name == "FirstEncoderEnd")      
                    TBOX_FirstEncoderEnd.Text = xmlElement.InnerText;
                else if (xmlElement.Name == "SecondEncoderStart")
                    TBOX_SecondEncoderStart.Text = xmlElement.InnerText;
                else if (xmlElement.Name == "SecondEncoderEnd")
                    TBOX_SecondEncoderEnd.Text = xmlElement.InnerText;
                else if (xmlElement.Name == "ValueToFill")
                    TBOX_ValueToFill.Text = xmlElement.InnerText;
            }
        }

        /// <summary>
        /// These return the raw box text with no conversion, so an empty or non-numeric entry
        /// reaches the caller as it is.
        /// </summary>
        public string FirstEncoderStart { get { return TBOX_FirstEncoderStart.Text; } }
        public string FirstEncoderEnd { get { return TBOX_FirstEncoderEnd.Text; } }
        public string SecondEncoderStart { get { return TBOX_SecondEncoderStart.Text; } }
        public string SecondEncoderEnd { get { return TBOX_SecondEncoderEnd.Text; } }
        public string ValueToFill { get { return TBOX_ValueToFill.Text; } }

    } //End of 'public partial class ErrorMapping_EasyTableFilling : UserControl' class
}
