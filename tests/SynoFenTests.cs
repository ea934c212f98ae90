/*
 * Renders a ZedGraphWrapper with two straight curves and delta markers, then checks its pixels, a
 * marker drag and rider placement. TwoCurvesWithDeltaMarkers builds the chart every test uses:
 * "rising" is y = x and "falling" is y = 10 - x, for x from 0 to 10 in steps of 0.1. The major
 * marker sits at x = 2 and the minor at x = 7. Pixel positions come from mapping axis coordinates
 * through GraphPane.GeneralTransform, so the checks follow wherever the pane places its axes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using SynoFen;
using Xunit;
using ZedGraph;

namespace Tests
{
    // WinForms drawing (libgdiplus, fontconfig) crashes when two tests draw at once: never in parallel.
    [Collection("Controller")]
    public class SynoFenTests
    {
        private static ZedGraphWrapper TwoCurvesWithDeltaMarkers()
        {
            ZedGraphWrapper chart = new ZedGraphWrapper() { Size = new Size(600, 400) };
            chart.GraphTitle = "Vibration suppression";
            List<double> x = new List<double>(), rising = new List<double>(), falling = new List<double>();
            // i from 0 to 100 inclusive gives 101 points, x from 0.0 to 10.0. The two curves cross
            // at (5, 5).
            for (int i = 0; i <= 100; i++)
            {
                x.Add(i / 10.0);
                rising.Add(i / 10.0);
                falling.Add(10 - i / 10.0);
            }
            chart.AddCurve("rising", x, rising, Color.Green);
            chart.AddCurve("falling", x, falling, Color.Magenta);
            chart.GraphMarkerData = new MarkerData() { MarkersType = GraphMarkersType.DELTA, MajorX = 2, MinorX = 7 };
            chart.Redraw();
            return chart;
        }

        /// <summary>
        /// Scans one pixel column from top to bottom. ToArgb compares the full colour value, so
        /// only an exact match counts.
        /// </summary>
        private static bool HasColorInColumn(Bitmap image, int x, Color color)
        {
            for (int y = 0; y < image.Height; y++)
                if (image.GetPixel(x, y).ToArgb() == color.ToArgb())
                    return true;
            return false;
        }

        [Fact]
        public void ChartWithTwoCurvesAndDeltaMarkerRendersToImage()
        {
            using (ZedGraphWrapper chart = TwoCurvesWithDeltaMarkers())
            using (Bitmap image = chart.GraphPane.GetImage(600, 400, 96, false))
            {
                Assert.Equal(2, chart.GetAllCurves().Count);
                // Only the X pixel of the mapped point is used, truncated to an int column.
                int major = (int)chart.GraphPane.GeneralTransform(2, 0, CoordType.AxisXYScale).X;
                int minor = (int)chart.GraphPane.GeneralTransform(7, 0, CoordType.AxisXYScale).X;
                // The major line is looked for in red and the minor in blue, in the computed
                // column or the next one, to allow for the truncated position.
                Assert.True(HasColorInColumn(image, major, Color.Red) || HasColorInColumn(image, major + 1, Color.Red));
                Assert.True(HasColorInColumn(image, minor, Color.Blue) || HasColorInColumn(image, minor + 1, Color.Blue));
                // At x = 3 the curves are at y = 3 and y = 7, both inside the plot, so that column
                // must hold both green and magenta.
                int middle = (int)chart.GraphPane.GeneralTransform(3, 0, CoordType.AxisXYScale).X;
                Assert.True(HasColorInColumn(image, middle, Color.Green));
                Assert.True(HasColorInColumn(image, middle, Color.Magenta));
            }
        }

        [Fact]
        public void DraggingTheMajorMarkerReportsDeltaAndCrossPointsFromTheChart()
        {
            using (Form form = new Form() { ClientSize = new Size(600, 400) })
            using (ZedGraphWrapper chart = TwoCurvesWithDeltaMarkers())
            {
                form.Controls.Add(chart);
                form.Show();
                chart.Redraw();
                // A throwaway render at 600x400 lays out the pane before GeneralTransform is used
                // below.
                using (Bitmap unused = chart.GraphPane.GetImage(600, 400, 96, false)) { }
                object sender = null;
                MarkersDeltaChanged_EventArgs delta = null;
                chart.MarkersDeltaChanged += (s, e) => { sender = s; delta = e; };

                // The drag starts on the major marker at x = 2, mid-height at y = 5, and ends at x
                // = 4.
                PointF from = chart.GraphPane.GeneralTransform(2, 5, CoordType.AxisXYScale);
                PointF to = chart.GraphPane.GeneralTransform(4, 5, CoordType.AxisXYScale);
                // OnMouseDown and OnMouseMove are protected members of Control, so they are called
                // by reflection to simulate a left-button drag.
                MethodInfo onMouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
                MethodInfo onMouseMove = typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic);
                onMouseDown.Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 1, (int)from.X, (int)from.Y, 0) });
                onMouseMove.Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.Left, 0, (int)to.X, (int)to.Y, 0) });

                Assert.Same(chart, sender);
                // Worked result: with the major marker at about 4, the delta to the minor at 7 is
                // 7 - 4 = 3. The crossing points on the major line are 4 on rising and 10 - 4 = 6
                // on falling.
                Assert.Equal(4, delta.MajorLocation.X, 1);
                Assert.Equal(7 - delta.MajorLocation.X, delta.DeltaBetweenMarkers, 6);
                Assert.Equal(new[] { delta.MajorLocation.X, 10 - delta.MajorLocation.X }, delta.MajorMarkerCurvsCrossPoints.ToArray(), new DoubleComparer());
                Assert.Equal(GraphMarkersType.DELTA, chart.GraphMarkerData.MarkersType);
                // The chart's stored marker data follows the drag.
                Assert.Equal(delta.MajorLocation.X, chart.GraphMarkerData.MajorX);
            }
        }

        [Fact]
        public void RidersStartWhereEveryCurveIsVisibleAndKeepTheirPositions()
        {
            using (ZedGraphWrapper chart = TwoCurvesWithDeltaMarkers())
            {
                // No positions are given, so the chart places the riders itself.
                chart.GraphRidersData = new RidersData() { RiderType = GraphRidersType.ShowIndipendant };
                // The X axis runs 0..12, so the middle (6) already shows both curves.
                Assert.Equal(new[] { 6.0, 6.0 }, chart.GraphRidersData.RidersXPosition.ToArray(), new DoubleComparer());

                // Given positions, 3 and 8, are kept as set.
                chart.GraphRidersData = new RidersData() { RiderType = GraphRidersType.ShowIndipendant, RidersXPosition = new List<double> { 3, 8 } };
                Assert.Equal(new[] { 3.0, 8.0 }, chart.GraphRidersData.RidersXPosition.ToArray(), new DoubleComparer());
                using (Bitmap image = chart.GraphPane.GetImage(600, 400, 96, false))
                {
                    PointF onRising = chart.GraphPane.GeneralTransform(3, 3, CoordType.AxisXYScale);
                    // The pixel just right of and above the point (3, 3) on the rising curve must
                    // still be the curve's green once riders are set.
                    Assert.Equal(Color.Green.ToArgb(), image.GetPixel((int)onRising.X + 2, (int)onRising.Y - 2).ToArgb());
                }
            }
        }

        /// <summary>
        /// Counts doubles as equal within 1e-6. GetHashCode returns 0 for every value, so values
        /// that compare equal never get different hashes.
        /// </summary>
        private class DoubleComparer : IEqualityComparer<double>
        {
            public bool Equals(double a, double b) { return System.Math.Abs(a - b) < 1e-6; }
            public int GetHashCode(double d) { return 0; }
        }
    }
}
