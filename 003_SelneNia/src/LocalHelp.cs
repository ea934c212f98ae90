/*
 * Shows help in one TextBox that is the control's entire Content; HelpText passes straight through
 * to that box's Text.
 */
using System.Windows;
using System.Windows.Controls;

namespace SelneNia
{
    /// <summary>
    /// A read-only, scrollable help text inside a page.
    /// </summary>
    public class LocalHelp : UserControl
    {
        /// <summary>
        /// The scroll bar appears only when the wrapped text overflows.
        /// </summary>
        private TextBox m_Text = new TextBox()
        {
            IsReadOnly = true,
            TextWrapping = TextWrapping.Wrap,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto
        };

        public LocalHelp()
        {
            Content = m_Text;
        }

        public string HelpText
        {
            get { return m_Text.Text; }
            set { m_Text.Text = value; }
        }
    }
}
