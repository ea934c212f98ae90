/*
 * Builds a horizontal strip of tab-like buttons on the BAR_Main canvas, each a read-only TextBox
 * inside a stretching Viewbox. AddButton appends one and then calls DrawButtons, which splits the
 * control's width evenly and places the buttons left to right. A mouse press and ClickButton both
 * go through HandleClickEvent, which greys the chosen button, resets the others, stores its text
 * in SelectedText and raises ButtonClickedEvent.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Documents.Serialization;
using System.Windows.Markup;
using GeneralServicesForTools;

namespace SelneNia
{
    /// <summary>
    /// Interaction logic for CynevexTabLikeButtonsBar.xaml
    /// </summary>
    public partial class CynevexTabLikeButtonsBar : UserControl
    {
        /// <summary>
        /// Raised after a button is selected, by mouse or through ClickButton, with the button's
        /// text in the event arguments.
        /// </summary>
        public event SimpleEvent ButtonClickedEvent;
        public CynevexTabLikeButtonsBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adding All headers
        /// </summary>
        /// <param name="buttonText"></param>
        public void AddButton(string buttonText)
        {
            // Stretch.Fill scales the text box to fill whatever size DrawButtons later gives this
            // Viewbox.
            Viewbox newButton = new Viewbox();                
            newButton.Stretch = Stretch.Fill;

            TextBox textBlock = new TextBox();
            textBlock.Text = buttonText;
            newButton.Child = textBlock;
            BAR_Main.Children.Add(newButton);
            // Every existing button is resized and moved, because adding one changes each button's
            // share of the width.
            DrawButtons();
        }
        /// <summary>
        /// Clear all buttons from the Canvas
        /// </summary>
        public void ClearButtons()
        {
            // SelectedText is not reset here and keeps the last selected text.
            BAR_Main.Children.Clear();
        }

        /// <summary>
        /// Draw all the buttons
        /// </summary>
        private void DrawButtons()
        {
            // Each button gets an equal share: for a width of 300 and three buttons, each is 100
            // wide, at lefts 0, 100 and 200.
            double buttonWidth = this.Width / BAR_Main.Children.Count;
            double curLeft = 0;
            TextBox textBlock;
            foreach (Viewbox vb in BAR_Main.Children)
            {
                textBlock = (TextBox)vb.Child;
                vb.Width = buttonWidth;
                vb.Height = this.Height;
                textBlock.Width = vb.Width;
                textBlock.TextAlignment = TextAlignment.Center;
                textBlock.Background = Background;
                textBlock.BorderThickness = new Thickness(1);
                textBlock.BorderBrush = Brushes.DarkGray;
                // Read-only, so the text box serves only as a clickable label.
                textBlock.IsReadOnly = true;
                textBlock.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ClickedEvent);
                textBlock.MouseEnter += new MouseEventHandler(TextBox_MouseEnter);


                Canvas.SetLeft(vb, curLeft);
                Canvas.SetTop(vb, 0);
                curLeft += buttonWidth;
            }
        }

        /// <summary>
        /// Raise clicked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClickedEvent(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it from routing on to the text box's normal mouse
            // handling.
            e.Handled = true;
            TextBox clickedButton = (TextBox)(sender);
            HandleClickEvent(clickedButton);
        }

        private void HandleClickEvent(TextBox clickedButton)
        {
            TextBox textBlock;
            foreach (Viewbox vb in BAR_Main.Children)
            {
                textBlock = (TextBox)vb.Child;
                // Every button goes back to the control's own background before the clicked one is
                // highlighted, so only one stays grey.
                textBlock.Background = Background;
            }
            clickedButton.Background = new SolidColorBrush(Colors.Gray);
            clickedButton.Background.Opacity = 0.2;

            SelectedText = clickedButton.Text;

            if (ButtonClickedEvent != null)
            {
                ButtonClickedEvent(this, new SimpleEvent_EventArgs(clickedButton.Text));
            }
        }

        /// <summary>
        /// Selects by text match. If several buttons share the text, each one is handled in turn,
        /// so the event fires once per match and the last match stays highlighted.
        /// </summary>
        public void ClickButton(string buttonText)
        {
            TextBox textBlock;
            foreach (Viewbox vb in BAR_Main.Children)
            {
                textBlock = (TextBox)vb.Child;
                if (textBlock.Text == buttonText)
                {
                    HandleClickEvent(textBlock);
                }
            }
        }

        public string SelectedText { set; get; }


        /// <summary>
        /// change the cursor to arrow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_MouseEnter(object sender, MouseEventArgs e)
        {
            Control textBox = (Control)sender;
            // Replaces the text box's usual text cursor with an arrow, so it behaves like a button
            // on hover.
            textBox.Cursor = Cursors.Arrow;
        }
    }
}
