/*
 * Builds charts with one series per colour, fills them with points and checks point counts and
 * what DrawToBitmap paints. NewChart and AddPoints set up the data. RowsOf then finds the rows
 * that hold a series colour in the drawn bitmap, so a test can tell how tall a drawn line is and
 * where it sits.
 */
using System;
using System.Drawing;
using Xunit;

namespace BridgeControlPanel.Tests
{
    public class ChartTests
    {
        private static Chart.Chart NewChart(params Color[] colors)
        {
            Chart.Chart chart = new Chart.Chart();
            // Series i is named "S" + i and takes colors[i], so a series index in the tests is
            // also the index of its colour.
            Chart.CSeries[] list = new Chart.CSeries[colors.Length];
            for (int i = 0; i < colors.Length; i++)
                list[i] = new Chart.CSeries { Name = "S" + i, cl = colors[i] };
            chart.CreateSeries(list);
            return chart;
        }

        private static void AddPoints(Chart.Chart chart, int series, params int[] ys)
        {
            // Each point goes in through its own Add call, and its X is its position in ys:
            // AddPoints(chart, 0, 5, 9, 2) adds (0,5), (1,9) and (2,2).
            for (int i = 0; i < ys.Length; i++)
                chart.Add(series, new[] { new Chart.Point { X = i, Y = ys[i] } });
        }

        /// <summary>Rows of the pixels of the colour left of the legend: (top, bottom), or (-1, -1).</summary>
        private static int[] RowsOf(Bitmap bmp, Color color)
        {
            // Rows are scanned top to bottom, so top is the first row with a match and bottom the
            // last. Both stay -1 when the colour is absent.
            int top = -1, bottom = -1;
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width * 3 / 4; x++)
                    if (bmp.GetPixel(x, y).ToArgb() == color.ToArgb())
                    {
                        if (top < 0) top = y;
                        bottom = y;
                    }
            return new[] { top, bottom };
        }

        [Fact]
        public void ScrollDropsTheOldestPointsOfEverySeries()
        {
            Chart.Chart chart = NewChart(Color.Red, Color.Blue);
            AddPoints(chart, 0, 100, 100, 0, 0, 0);
            AddPoints(chart, 1, 1, 2, 3);
            // Series 0 holds 5 points and series 1 holds 3, so the count expected is the larger of
            // the two.
            Assert.Equal(5, chart.GetPointCountMax());

            // Two points are expected to go from the start of every series: 5 becomes 3 and 3
            // becomes 1, and the red points left are 0, 0, 0.
            chart.DelAllSeries(2);
            Assert.Equal(3, chart.GetPointCountMax());
            // the oldest points (100) are gone: the red line is flat
            Bitmap bmp = null;
            chart.DrawToBitmap(400, 300, ref bmp);
            int[] rows = RowsOf(bmp, Color.Red);
            // A flat line fills one row, or two if its edge spills over, so a spread of at most
            // one row means the 100s are gone.
            Assert.True(rows[0] >= 0 && rows[1] - rows[0] <= 1);
            // Red goes from 3 to 1 and blue from 1 to 0, and a series with fewer than two points
            // is expected to end empty.
            chart.DelAllSeries(2);
            Assert.Equal(1, chart.GetPointCountMax());
            chart.DelAllSeries(2);
            Assert.Equal(0, chart.GetPointCountMax());
        }

        [Fact]
        public void ClearKeepsTheSeriesRemoveDropsThem()
        {
            Chart.Chart chart = NewChart(Color.Red);
            AddPoints(chart, 0, 1, 2, 3);

            // Clearing empties the points but keeps series 0, so adding to it works again.
            // Removing drops the series, so index 0 is then out of range.
            chart.ClearAllSeries();
            Assert.Equal(0, chart.GetPointCountMax());
            AddPoints(chart, 0, 7);
            Assert.Equal(1, chart.GetPointCountMax());

            chart.RemoveAllSeries();
            Assert.Equal(0, chart.GetPointCountMax());
            Assert.Throws<ArgumentOutOfRangeException>(() => AddPoints(chart, 0, 7));
        }

        [Fact]
        public void YRangeFollowsTheDataOrMinMax()
        {
            Chart.Chart chart = NewChart(Color.Red);
            AddPoints(chart, 0, 0, 100, 0);
            Bitmap bmp = null;

            chart.DrawToBitmap(400, 300, ref bmp);
            int[] auto = RowsOf(bmp, Color.Red);

            // With auto range off, Min and Max fix the axis, so data from 0 to 100 is expected to
            // fill the lower half of the plot.
            chart.AxisYAutoRange = false;
            chart.Min = 0;
            chart.Max = 200;
            chart.DrawToBitmap(400, 300, ref bmp);
            int[] fixedRange = RowsOf(bmp, Color.Red);

            // 0..100 spans the whole plot in auto range, half of it in 0..200; both start at the bottom
            Assert.InRange(auto[1] - auto[0], 200, 300);
            // Allows two pixels either side of half the auto span: an auto span of 250 accepts 123
            // to 127.
            Assert.InRange(fixedRange[1] - fixedRange[0], (auto[1] - auto[0]) / 2 - 2, (auto[1] - auto[0]) / 2 + 2);
            Assert.InRange(fixedRange[1], auto[1] - 1, auto[1] + 1);
        }

        [Fact]
        public void DrawToBitmapDrawsTheSeriesAtTheGivenSize()
        {
            Chart.Chart chart = NewChart(Color.Red, Color.Blue);
            AddPoints(chart, 0, 5, 9, 2);
            // The 1 x 1 bitmap passed in is expected to come back at the requested size.
            Bitmap bmp = new Bitmap(1, 1);

            chart.DrawToBitmap(320, 200, ref bmp);
            Assert.Equal(new Size(320, 200), bmp.Size);
            Assert.NotEqual(-1, RowsOf(bmp, Color.Red)[0]);
            // Blue has no points, so no blue pixel is expected left of the legend.
            Assert.Equal(-1, RowsOf(bmp, Color.Blue)[0]);

            // A second draw at the same size is expected to reuse the bitmap object it got.
            Bitmap same = bmp;
            chart.DrawToBitmap(320, 200, ref bmp);
            Assert.Same(same, bmp);
        }
    }
}
