/*
 * Draws a small status light: a 10×10 square filled with a caller-set brush, with a text label to
 * its right. Both are drawn directly in OnRender. The LedColor and Text setters store the value
 * and call InvalidateVisual, so OnRender draws again with the new value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SelneNia
{
    /// <summary>
    /// Interaction logic for Led.xaml
    /// </summary>
    public partial class Led : UserControl
    {
        private Brush m_LedColor;
        private string m_Text = "";

        public Led()
        {
            InitializeComponent();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // The label uses the control's own FontFamily, FontSize and Foreground. The typeface
            // is built from the family name only, so the default style and weight apply.
            System.Windows.Media.FormattedText lFormattedText = new System.Windows.Media.FormattedText(m_Text,
                     System.Globalization.CultureInfo.CurrentCulture,
                     System.Windows.FlowDirection.LeftToRight,
                     new System.Windows.Media.Typeface(this.FontFamily.ToString()),
                     this.FontSize,
                     this.Foreground);

            // The text starts at x = 15, clear of the square, which spans x = 2 to 12.
            drawingContext.DrawText(lFormattedText, new Point(15, 0));

            Pen myPen = new Pen(System.Windows.Media.Brushes.Black, 0.5);
            Rect ledSquare = new Rect(2, 2, 10, 10);
            // Until LedColor is set, the brush is null, so only the black outline is drawn.
            drawingContext.DrawRectangle(m_LedColor, myPen, ledSquare);
        }

        #region Public API
        /// <summary>
        /// The setters invalidate the visual, so a new colour or text appears on the next render pass.
        /// </summary>
        public Brush LedColor
        {
            set { m_LedColor = value; InvalidateVisual(); }
            get { return m_LedColor; }
        }
        public string Text
        {
            set { m_Text = value; InvalidateVisual(); }
            get { return m_Text; }
        }
        #endregion
    }
}
