using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

namespace Chart
{
    /// <summary>
    /// One sample of a series: X is the time stamp (counts or ms), Y the variable's value.
    /// </summary>
    public struct Point
    {
        /// <summary>
        /// Inside namespace Chart this type hides System.Drawing.Point, which is why the drawing
        /// code uses PointF for screen positions.
        /// </summary>
        public int X;
        public int Y;
    }

    /// <summary>
    /// A series as the main form describes it: the variable's name and its colour.
    /// </summary>
    public class CSeries
    {
        public string Name;
        public Color cl;
    }

    /// <summary>
    /// The waveform chart of the Chart tab: one line per active variable, axes, the title and a legend.
    /// The same picture is drawn on the screen, into a bitmap or into a metafile.
    /// </summary>
    public class Chart : Control
    {
        private const int Gap = 6;
        private const int TickLength = 4;

        private readonly List<CSeries> series = new List<CSeries>();
        /// <summary>
        /// points[i] holds the samples of series[i]; the two lists are always added to and cleared
        /// together.
        /// </summary>
        private readonly List<List<Point>> points = new List<List<Point>>();

        private bool smoothing;
        private string axisXUnits = "";
        private bool axisYAutoRange = true;
        private int min;
        private int max;

        public Chart()
        {
            // Double buffering with all painting in WM_PAINT avoids flicker. ResizeRedraw is
            // needed because the whole layout depends on the control's size.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            AutoRepaint = true;
            AxisX = true;
            AxisYScale = true;
        }

        /// <summary>False while a batch of points is added: changes do not invalidate the control.</summary>
        public bool AutoRepaint { get; set; }

        /// <summary>Draws the X axis ticks and labels.</summary>
        public bool AxisX { get; set; }

        /// <summary>Draws the Y axis ticks and labels.</summary>
        public bool AxisYScale { get; set; }

        /// <summary>The title drawn above the plot.</summary>
        public string Inscription { get; set; }

        /// <summary>Width of the X range shown (the last MaxTime units); 0 shows all points.</summary>
        public int MaxTime { get; set; }

        /// <summary>Units written at the end of the X axis ("cnts" or "ms").</summary>
        public string AxisXUnits
        {
            get { return axisXUnits; }
            // These setters repaint when AutoRepaint is on. AxisX, AxisYScale, Inscription and
            // MaxTime do not, so the caller must invalidate after changing them.
            set { axisXUnits = value; Changed(); }
        }

        /// <summary>True: the Y range follows the data; false: it is Min..Max.</summary>
        public bool AxisYAutoRange
        {
            get { return axisYAutoRange; }
            set { axisYAutoRange = value; Changed(); }
        }

        public int Min
        {
            get { return min; }
            set { min = value; Changed(); }
        }

        public int Max
        {
            get { return max; }
            set { max = value; Changed(); }
        }

        /// <summary>High quality: anti-aliased lines and text.</summary>
        public bool Smoothing
        {
            get { return smoothing; }
            set { smoothing = value; Changed(); }
        }

        #region Series
        public void CreateSeries(CSeries[] list)
        {
            foreach (CSeries s in list)
            {
                series.Add(s);
                points.Add(new List<Point>());
            }
            Changed();
        }

        public void RemoveAllSeries()
        {
            series.Clear();
            points.Clear();
            Changed();
        }

        /// <summary>Keeps the series, drops their points.</summary>
        public void ClearAllSeries()
        {
            foreach (List<Point> list in points)
                list.Clear();
            Changed();
        }

        /// <summary>Appends points to the series of the given index.</summary>
        public void Add(int seriesIndex, Point[] p)
        {
            // seriesIndex must lie within the series created by CreateSeries, otherwise List
            // throws ArgumentOutOfRangeException.
            points[seriesIndex].AddRange(p);
            Changed();
        }

        /// <summary>Drops the oldest count points of every series.</summary>
        public void DelAllSeries(int count)
        {
            foreach (List<Point> list in points)
                list.RemoveRange(0, Math.Min(count, list.Count));
            Changed();
        }

        /// <summary>The number of points of the longest series.</summary>
        public int GetPointCountMax()
        {
            int count = 0;
            foreach (List<Point> list in points)
                count = Math.Max(count, list.Count);
            return count;
        }

        private void Changed()
        {
            // While AutoRepaint is off, nothing is invalidated, so the caller repaints after the
            // batch.
            if (AutoRepaint)
                Invalidate();
        }
        #endregion

        #region Export
        /// <summary>Draws the chart at width x height into bmp, made anew when null or of another size.</summary>
        public void DrawToBitmap(int width, int height, ref Bitmap bmp)
        {
            // A bitmap of the requested size is reused and drawn over; a new one replaces the
            // reference the caller passed.
            if (bmp == null || bmp.Width != width || bmp.Height != height)
                bmp = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bmp))
                Draw(g, new Rectangle(0, 0, width, height));
        }

        /// <summary>Records the chart at width x height into a new metafile.</summary>
        public void DrawToMetafile(int width, int height, EmfType emfType, ref Metafile mf)
        {
            Rectangle bounds = new Rectangle(0, 0, width, height);
            // A Metafile needs a reference device context; a 1x1 bitmap's Graphics supplies one.
            // Its handle is released as soon as the metafile exists, before any drawing.
            using (Bitmap reference = new Bitmap(1, 1))
            using (Graphics rg = Graphics.FromImage(reference))
            {
                IntPtr hdc = rg.GetHdc();
                try
                {
                    mf = new Metafile(hdc, bounds, MetafileFrameUnit.Pixel, emfType);
                }
                finally
                {
                    rg.ReleaseHdc(hdc);
                }
            }
            // Recording ends when this Graphics is disposed; mf is complete only after this block.
            using (Graphics g = Graphics.FromImage(mf))
                Draw(g, bounds);
        }
        #endregion

        #region Drawing
        protected override void OnPaint(PaintEventArgs e)
        {
            Draw(e.Graphics, ClientRectangle);
        }

        private void Draw(Graphics g, Rectangle bounds)
        {
            g.SmoothingMode = smoothing ? SmoothingMode.AntiAlias : SmoothingMode.None;
            g.TextRenderingHint = smoothing ? TextRenderingHint.AntiAlias : TextRenderingHint.SystemDefault;
            g.Clear(BackColor);

            // text and axes in a colour that stands out from the background
            Color fore = BackColor.GetBrightness() < 0.5f ? Color.White : Color.Black;
            int fontHeight = (int)Math.Ceiling(Font.GetHeight(g));

            double xMin, xMax, yMin, yMax;
            GetRanges(out xMin, out xMax, out yMin, out yMax);

            int legendWidth = 0;
            foreach (CSeries s in series)
                legendWidth = Math.Max(legendWidth, 20 + (int)g.MeasureString(s.Name, Font).Width);
            // This allows about one Y tick per 30 px, after leaving room for the title and the two
            // text lines below the plot, and never fewer than 2. Example: height 300 with 13 px
            // text gives (300 - 52) / 30 = 8.
            double yStep = TickStep(yMax - yMin, Math.Max(2, (bounds.Height - 4 * fontHeight) / 30));
            int labelWidth = 0;
            // Labels are measured over the same ticks that are drawn, so the left margin fits the
            // widest one.
            if (AxisYScale)
                for (double y = FirstTick(yMin, yStep); y <= yMax; y += yStep)
                    labelWidth = Math.Max(labelWidth, (int)g.MeasureString(Label(y), Font).Width);

            // Left: labels and ticks. Top: the title line. Right: the legend, if any series exist.
            // Bottom: tick marks plus two text lines for X labels and units.
            Rectangle plot = Rectangle.FromLTRB(
                bounds.Left + Gap + labelWidth + TickLength,
                bounds.Top + Gap + fontHeight + Gap,
                bounds.Right - Gap - (legendWidth > 0 ? legendWidth + Gap : 0),
                bounds.Bottom - Gap - 2 * fontHeight - TickLength);
            // When the control is too small for a plot, only the cleared background is shown.
            if (plot.Width <= 0 || plot.Height <= 0)
                return;

            using (Brush foreBrush = new SolidBrush(fore))
            using (Pen forePen = new Pen(fore))
            using (Pen gridPen = new Pen(Color.Gray) { DashStyle = DashStyle.Dot })
            using (StringFormat center = new StringFormat { Alignment = StringAlignment.Center })
            using (StringFormat right = new StringFormat { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center })
            {
                // title
                g.DrawString(Inscription ?? "", Font, foreBrush, (plot.Left + plot.Right) / 2f, bounds.Top + Gap, center);

                // Y axis: grid, ticks, labels
                for (double y = FirstTick(yMin, yStep); y <= yMax; y += yStep)
                {
                    float py = MapY(y, yMin, yMax, plot);
                    g.DrawLine(gridPen, plot.Left, py, plot.Right, py);
                    // Grid lines are still drawn when the Y scale is hidden.
                    if (!AxisYScale)
                        continue;
                    g.DrawLine(forePen, plot.Left - TickLength, py, plot.Left, py);
                    g.DrawString(Label(y), Font, foreBrush, plot.Left - TickLength, py, right);
                }

                // X axis: grid, ticks, labels, units
                if (AxisX)
                {
                    // This allows about one X tick per 80 px.
                    double xStep = TickStep(xMax - xMin, Math.Max(2, plot.Width / 80));
                    for (double x = FirstTick(xMin, xStep); x <= xMax; x += xStep)
                    {
                        float px = MapX(x, xMin, xMax, plot);
                        g.DrawLine(gridPen, px, plot.Top, px, plot.Bottom);
                        g.DrawLine(forePen, px, plot.Bottom, px, plot.Bottom + TickLength);
                        g.DrawString(Label(x), Font, foreBrush, px, plot.Bottom + TickLength, center);
                    }
                    g.DrawString(axisXUnits ?? "", Font, foreBrush, (plot.Left + plot.Right) / 2f,
                                 plot.Bottom + TickLength + fontHeight, center);
                }
                g.DrawRectangle(forePen, plot);

                // series
                g.SetClip(plot);
                for (int i = 0; i < series.Count; i++)
                {
                    List<Point> list = points[i];
                    PointF[] line = new PointF[list.Count];
                    for (int j = 0; j < list.Count; j++)
                        line[j] = new PointF(MapX(list[j].X, xMin, xMax, plot), MapY(list[j].Y, yMin, yMax, plot));
                    using (Pen pen = new Pen(series[i].cl))
                    {
                        // DrawLines throws for a single point, so a lone sample is drawn as a
                        // small square instead.
                        if (line.Length > 1)
                            g.DrawLines(pen, line);
                        else if (line.Length == 1)
                            g.DrawRectangle(pen, line[0].X - 1, line[0].Y - 1, 2, 2);
                    }
                }
                g.ResetClip();

                // legend: a short line and the name of each series in its colour
                for (int i = 0; i < series.Count; i++)
                {
                    float ly = plot.Top + i * fontHeight + fontHeight / 2f;
                    using (Pen pen = new Pen(series[i].cl, 2))
                        g.DrawLine(pen, plot.Right + Gap, ly, plot.Right + Gap + 14, ly);
                    using (Brush brush = new SolidBrush(series[i].cl))
                        g.DrawString(series[i].Name, Font, brush, plot.Right + Gap + 18, ly - fontHeight / 2f);
                }
            }
        }

        /// <summary>X: the span of the points (the last MaxTime units when set); Y: the data's or Min..Max.</summary>
        private void GetRanges(out double xMin, out double xMax, out double yMin, out double yMax)
        {
            xMin = yMin = double.MaxValue;
            xMax = yMax = double.MinValue;
            foreach (List<Point> list in points)
                foreach (Point p in list)
                {
                    xMin = Math.Min(xMin, p.X);
                    xMax = Math.Max(xMax, p.X);
                    yMin = Math.Min(yMin, p.Y);
                    yMax = Math.Max(yMax, p.Y);
                }
            // With no points at all, both ranges default to 0..1.
            if (xMin > xMax)
            {
                xMin = yMin = 0;
                xMax = yMax = 1;
            }
            if (MaxTime > 0)
                xMin = Math.Max(xMin, xMax - MaxTime);
            // A fixed Y range overrides the data's range, even when there are no points.
            if (!axisYAutoRange)
            {
                yMin = min;
                yMax = max;
            }
            // Equal ends would divide by zero in MapX and MapY. A single Y value of 7, for
            // instance, becomes the range 6..8.
            if (xMax <= xMin)
                xMax = xMin + 1;
            if (yMax <= yMin)
            {
                yMin -= 1;
                yMax += 1;
            }
        }

        private static float MapX(double x, double xMin, double xMax, Rectangle plot)
        {
            // Width - 1 maps xMax onto the last pixel column inside the plot.
            return Clamp(plot.Left + (x - xMin) / (xMax - xMin) * (plot.Width - 1));
        }

        private static float MapY(double y, double yMin, double yMax, Rectangle plot)
        {
            // Y grows upward: yMin lands on the bottom pixel row and yMax on the top row.
            return Clamp(plot.Bottom - 1 - (y - yMin) / (yMax - yMin) * (plot.Height - 1));
        }

        /// <summary>Keeps far off-range points within what GDI+ draws well (the plot clips them).</summary>
        private static float Clamp(double v)
        {
            return (float)Math.Max(-1e6, Math.Min(1e6, v));
        }

        /// <summary>A 1, 2 or 5 times a power of ten step giving at most maxTicks ticks over span.</summary>
        private static double TickStep(double span, int maxTicks)
        {
            double raw = span / maxTicks;
            // Example: span 1000 over 8 ticks gives raw 125 and magnitude 100, so the step is 200.
            // Max(1, ...) keeps steps at 1 or more, so integer data gets no fractional ticks; span
            // 1 over 8 ticks gives 0.2, which is raised to 1.
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            foreach (double m in new double[] { 1, 2, 5 })
                if (m * magnitude >= raw)
                    return Math.Max(1, m * magnitude);
            return Math.Max(1, 10 * magnitude);
        }

        private static double FirstTick(double from, double step)
        {
            // This is the first multiple of step not below from: from -130 with step 50 gives
            // -100.
            return Math.Ceiling(from / step) * step;
        }

        private static string Label(double v)
        {
            // Up to two decimals in the current culture; with steps of at least 1, most labels are
            // whole numbers.
            return v.ToString("0.##");
        }
        #endregion
    }
}
