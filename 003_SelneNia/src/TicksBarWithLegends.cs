using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SelneNia
{
    /// <summary>
    /// Writes one legend under each tick of a slider: the first at the left edge, the last at the
    /// right edge and the others evenly between.
    /// </summary>
    public class TicksBarWithLegends : Canvas
    {
        private List<string> m_LegendsList = new List<string>();

        public TicksBarWithLegends()
        {
            SizeChanged += delegate { PlaceLegends(); };
        }

        public List<string> LegendsList
        {
            get { return m_LegendsList; }
            set
            {
                m_LegendsList = value;
                PlaceLegends();
            }
        }

        private void PlaceLegends()
        {
            Children.Clear();
            for (int i = 0; i < m_LegendsList.Count; i++)
            {
                TextBlock legend = new TextBlock() { Text = m_LegendsList[i] };
                legend.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double step = m_LegendsList.Count > 1 ? ActualWidth / (m_LegendsList.Count - 1) : 0;
                double left = i * step - legend.DesiredSize.Width / 2;
                SetLeft(legend, System.Math.Max(0, System.Math.Min(left, ActualWidth - legend.DesiredSize.Width)));
                SetTop(legend, 0);
                Children.Add(legend);
            }
        }
    }
}
