using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SelneNia
{
    /// <summary>
    /// A progress bar that fills from empty to full in the time given to Start.
    /// </summary>
    public class ProgressBarOnTime : UserControl
    {
        private ProgressBar m_Bar = new ProgressBar() { Minimum = 0, Maximum = 100, Height = 20 };

        public ProgressBarOnTime()
        {
            Content = m_Bar;
        }

        public void Start(int ms)
        {
            m_Bar.BeginAnimation(ProgressBar.ValueProperty, new DoubleAnimation(0, 100, TimeSpan.FromMilliseconds(ms)));
        }
    }
}
