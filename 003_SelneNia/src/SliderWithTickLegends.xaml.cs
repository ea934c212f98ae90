/*
 * Stacks a slider above a tick bar, each half the control's height, with one slider tick per
 * legend string, spaced evenly from Minimum to Maximum. Ticks are computed only when LegendsList
 * is set, so Minimum and Maximum must be set first.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SelneNia {
	public partial class SliderWithTickLegends : UserControl {
		public SliderWithTickLegends () {
			this.InitializeComponent();
		}

		public List<string> LegendsList {
			set {
				this.theTickBar.LegendsList = value;

				double range = (this.theSlider.Maximum - this.theSlider.Minimum); 
				// Legends mark both ends, so n legends give n-1 gaps; a range of 10 with 3 legends
				// gives a frequency of 5 and ticks at Minimum, Minimum+5 and Minimum+10.
				this.theSlider.TickFrequency = range / (this.theTickBar.LegendsList.Count -1);

				this.theSlider.Ticks.Clear();
				for (int i = 0; i < this.theTickBar.LegendsList.Count; i++) {
					this.theSlider.Ticks.Add(this.theSlider.Minimum + (i*this.theSlider.TickFrequency));
				}
			}
		}
		
		private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e) {
			this.theSlider.Width = this.ActualWidth;
			this.theSlider.Height = this.ActualHeight/2;
			this.theTickBar.Width = this.ActualWidth;
			this.theTickBar.Height = this.ActualHeight / 2;
			Canvas.SetLeft(this.theSlider, 0);
			Canvas.SetTop(this.theSlider, 0);
			Canvas.SetLeft(this.theTickBar, 0);
			// Uses the slider height set just above, which places the tick bar directly beneath
			// the slider.
			Canvas.SetTop(this.theTickBar, this.theSlider.Height);
		}

		public double Value {
			get { return this.theSlider.Value; }
			set { this.theSlider.Value = value; }
		}

		public double Maximum {
			get { return this.theSlider.Maximum; }
			set { this.theSlider.Maximum = value; }
		}

		public double Minimum {
			get { return this.theSlider.Minimum; }
			set { this.theSlider.Minimum = value; }
		}
	}
}
