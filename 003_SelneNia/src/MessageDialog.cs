/*
 * Shows a message balloon window with a header, a body, an OK button and an optional Cancel button
 * and check box. A caller fills it with SetModalDialog, which also takes colours from the
 * application settings according to the theme. CalculatLocation places the window near the
 * bottom-right corner of the main window, which it finds through UI Automation by its title, and
 * pulls it back inside the work area. Either button records its choice in ClickedButton and hides
 * the window rather than closing it. Placement is recomputed when the window is activated and when
 * its balloon border changes size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Documents;
using System.Windows.Automation;
using System.Windows.Input;
using System.Windows.Markup;

namespace SelneNia
{
    /// <summary>
    /// The type of dialog to use for the Modal Dialog - MessageDialog
    /// </summary>
    public partial class MessageDialog : Window
    {
        #region "Helpers"
        static Action EmptyDelegate = delegate() { };
        #endregion
        /// <summary>
        /// Holds the last button pressed. It keeps the enum's default value until one of the
        /// buttons is clicked.
        /// </summary>
        private EButtons clickedButton;

        public MessageDialog()
        {
            InitializeComponent();
        }

        #region "Methods"
       

        public void SetFocus()
        {
            if (BTN_Cancel.Visibility == System.Windows.Visibility.Visible)
            {
                Keyboard.Focus(BTN_Cancel);
            }
            else
            {
                Keyboard.Focus(BTN_OK);
            }
        }

        private void SetMessageBody(FlowDocument mcFlowDoc)
        {
            MsgBody.Document = mcFlowDoc;
        }
        private void SetMessageBody(string body)
        {
            // A real CR LF pair and the four-character text backslash-r-backslash-n both count as
            // line breaks, so bodies that hold escaped text are split the same way.
            string[] delimiter = { "\r\n", @"\r\n" };
            // RemoveEmptyEntries drops blank lines, so "A\r\n\r\nB" becomes ["A", "B"] and shows
            // as two lines with no gap. An empty body gives no lines and an empty paragraph.
            string[] lines = body.Split(delimiter, StringSplitOptions.RemoveEmptyEntries);

            FlowDocument mcFlowDoc = new FlowDocument();
            Paragraph myParagraph = new Paragraph();
            int i = 0;
            if (lines.Length > 0)
                myParagraph.Inlines.Add(new Run(lines[i]));
            // The lines are joined again inside one paragraph, with a CR LF Run between each pair,
            // so they show as separate lines without paragraph spacing.
            for (i = 1; i < lines.Length; i++)
            {
                myParagraph.Inlines.Add(new Run("\r\n"));
                myParagraph.Inlines.Add(new Run(lines[i]));
            }
            mcFlowDoc.Blocks.Add(myParagraph);
            MsgBody.Document = mcFlowDoc;
        }

        public void SetModalDialog(string _header, Object _body, EDialogTheme _eTheme, string _btnYES = "", string _btnNO = "", bool _isShowCheckBox = false)
        {
            // The OK label is reset first, so a custom label from an earlier call does not carry
            // over when _btnYES is empty.
            BTN_OK.Content = "OK";
            MsgHeader.Text = _header;
            // The body is matched on its exact type name. Any other type leaves the document set
            // by an earlier call in place.
            if (_body.GetType().Name == "String")
            {
                SetMessageBody((string)_body);
            }
            else if (_body.GetType().Name == "FlowDocument")
            {
                SetMessageBody((FlowDocument)_body);
            }

            if (_btnYES.Length != 0)    BTN_OK.Content = _btnYES;
            // An empty _btnNO collapses Cancel and makes this a one-button dialog. SetFocus then
            // targets OK.
            if (_btnNO.Length != 0)
            {
                BTN_Cancel.Content = _btnNO; 
                BTN_Cancel.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                BTN_Cancel.Visibility = System.Windows.Visibility.Collapsed;
            }
            // The check box is Hidden rather than Collapsed, so it keeps its space in the layout.
            if (_isShowCheckBox)
                CHECK_IsShowThisMessageAgain.Visibility = System.Windows.Visibility.Visible;
            else CHECK_IsShowThisMessageAgain.Visibility = System.Windows.Visibility.Hidden;

            // Only the R, G and B channels of each setting are used, so every brush is opaque.
            // Themes other than ERROR and INFO leave the colours from any earlier call unchanged.
            switch (_eTheme)
            {
                case EDialogTheme.ERROR:
                    BRDR_Balloon.Background = new SolidColorBrush(Color.FromRgb(SelneNia.Properties.Settings.Default.BalloonErrBG.R, SelneNia.Properties.Settings.Default.BalloonErrBG.G, SelneNia.Properties.Settings.Default.BalloonErrBG.B));
                    BRDR_Header.BorderBrush = new SolidColorBrush(Color.FromRgb(SelneNia.Properties.Settings.Default.BalloonErrFGLabel.R, SelneNia.Properties.Settings.Default.BalloonErrFGLabel.G, SelneNia.Properties.Settings.Default.BalloonErrFGLabel.B));
                    MsgHeader.Foreground = new SolidColorBrush(Color.FromRgb(SelneNia.Properties.Settings.Default.BalloonErrFGLabel.R, SelneNia.Properties.Settings.Default.BalloonErrFGLabel.G, SelneNia.Properties.Settings.Default.BalloonErrFGLabel.B));
                    MsgBody.Foreground = new SolidColorBrush(Color.FromRgb(SelneNia.Properties.Settings.Default.BalloonErrFGText.R, SelneNia.Properties.Settings.Default.BalloonErrFGText.G, SelneNia.Properties.Settings.Default.BalloonErrFGText.B));
                    MsgBody.Background = new SolidColorBrush(Color.FromRgb(SelneNia.Properties.Settings.Default.BalloonErrBG.R, SelneNia.Properties.Settings.Default.BalloonErrBG.G, SelneNia.Properties.Settings.Default.BalloonErrBG.B));

                    break;
                case EDialogTheme.INFO:
                    BRDR_Balloon.Background = new SolidColorBrush(Color.FromRgb(SelneNia.Properties.Settings.Default.BalloonInfoBG.R, SelneNia.Properties.Settings.Default.BalloonInfoBG.G, SelneNia.Properties.Settings.Default.BalloonInfoBG.B));
                    BRDR_Header.BorderBrush = new SolidColorBrush(Color.FromRgb(SelneNia.Properties.Settings.Default.BalloonInfoFGLabel.R, SelneNia.Properties.Settings.Default.BalloonInfoFGLabel.G, SelneNia.Properties.Settings.Default.BalloonInfoFGLabel.B));
                    MsgHeader.Foreground = new SolidColorBrush(Color.FromRgb(SelneNia.Properties.Settings.Default.BalloonInfoFGLabel.R, SelneNia.Properties.Settings.Default.BalloonInfoFGLabel.G, SelneNia.Properties.Settings.Default.BalloonInfoFGLabel.B));
                    MsgBody.Foreground = new SolidColorBrush(Color.FromRgb(SelneNia.Properties.Settings.Default.BalloonInfoFGText.R, SelneNia.Properties.Settings.Default.BalloonInfoFGText.G, SelneNia.Properties.Settings.Default.BalloonInfoFGText.B));
                    MsgBody.Background = new SolidColorBrush(Color.FromRgb(SelneNia.Properties.Settings.Default.BalloonInfoBG.R, SelneNia.Properties.Settings.Default.BalloonInfoBG.G, SelneNia.Properties.Settings.Default.BalloonInfoBG.B));
                    
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region "Properties"

        /// <summary>
        /// Read after the dialog is hidden to learn whether OK or Cancel dismissed it.
        /// </summary>
        public EButtons ClickedButton
        {
            get { return clickedButton; }
        }

        #endregion

        #region "Event Handlers"
        private void BTN_Cancel_Click(object sender, RoutedEventArgs e)
        {
            clickedButton = EButtons.CANCEL;
            OnDismissDlg();
        }

        private void BTN_OK_Click(object sender, RoutedEventArgs e)
        {
            clickedButton = EButtons.OK;
            OnDismissDlg();
        }

        /// <summary>
        /// Hiding keeps the window object, so the same dialog can be set up and shown again.
        /// Subclasses can override this to change how the dialog is dismissed.
        /// </summary>
        protected virtual void OnDismissDlg()
        {
            Hide();
        }

        /// <summary>
        /// Dialog is free-floating, need to set its initial location
        /// </summary>
        public void CalculatLocation()
        {
            string mainWindowTitle = System.Windows.Application.Current.MainWindow.Title;
            PropertyCondition pc = new PropertyCondition(System.Windows.Automation.AutomationElement.NameProperty,
           mainWindowTitle);

            // Searches only the desktop's direct children for an element whose name equals the
            // main window's title. If none matches, the dialog falls back to 100, 100.
            AutomationElement mainWindowAE = AutomationElement.RootElement.FindFirst(TreeScope.Children, pc);
            if (mainWindowAE != null)
            {
                Rect _boundingRectangle = mainWindowAE.Current.BoundingRectangle;
                var topLeft = _boundingRectangle.TopLeft;
                // The anchor corner is pulled 4 units in from the bottom-right of the bounding
                // rectangle.
                var bottomRight =
                    new Point((int)topLeft.X + mainWindowAE.Current.BoundingRectangle.Width - 4,
                              (int)topLeft.Y + mainWindowAE.Current.BoundingRectangle.Height - 4);
                // Example: a main window at (100, 50) sized 800 by 600 gives a corner of (896,
                // 646). With a 300 by 150 grid, the dialog lands at Left 576 and Top 421.
                Left = bottomRight.X - 20 - mainGrid.ActualWidth;
                Top = bottomRight.Y - 75 - mainGrid.ActualHeight;
            }
            else
            {
                Left = 100;
                Top = 100;
            }

            // Translating (0, 0) to the window itself gives the window's own origin, which
            // PointToScreen turns into screen coordinates for the edge checks.
            var locationFromScreen = this.TranslatePoint(new Point(0, 0), this);
            var screenCoordinateOfControlTopLeftCorner = this.PointToScreen(locationFromScreen);

            var rightEdge = screenCoordinateOfControlTopLeftCorner.X + this.mainGrid.ActualWidth;
            // If the grid would pass the work area's width, the window moves left by the overflow.
            // If it starts left of the work area, it moves right by the shortfall.
            if (rightEdge > SystemParameters.WorkArea.Width)
            {
                double adjustment = rightEdge - SystemParameters.WorkArea.Width;
                Left -= adjustment;
            }
            else if (screenCoordinateOfControlTopLeftCorner.X < SystemParameters.WorkArea.Left)
            {
                double adjustment = SystemParameters.WorkArea.Left - screenCoordinateOfControlTopLeftCorner.X;
                Left += adjustment;
            }



            var bottomEdge = screenCoordinateOfControlTopLeftCorner.Y + this.mainGrid.ActualHeight;
            // Only overflow past the bottom is corrected. A window that starts above the work area
            // is left where it is.
            if (bottomEdge > SystemParameters.WorkArea.Height)
            {
                double adjustment = bottomEdge - SystemParameters.WorkArea.Height;
                Top -= adjustment;
            }
            // The final nudge of 5 units right and 5 down is applied after the clamping.
            Top += 5;
            Left += 5;
        }

        private void BRDR_Balloon_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                // Exceptions during placement are ignored here, for example when PointToScreen is
                // reached before the window is connected to a presentation source.
                CalculatLocation();
            }
            catch
            {
            }
        }


        #endregion

        private void Window_Activated(object sender, EventArgs e)
        {
            // Unlike the size-change handler, this call has no try block, so an exception from
            // placement propagates.
            CalculatLocation();
        }
    }
}
