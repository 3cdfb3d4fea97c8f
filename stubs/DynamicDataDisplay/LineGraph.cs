// Stand-in for the DynamicDataDisplay chart library (not served by NuGet): only what CalvoVel calls.
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// A line through the points of its source, mapped from the plotter's viewport onto its own
    /// size.
    /// </summary>
    public class LineGraph : FrameworkElement
    {
        internal ObservableDataSource<Point> Points { get; set; }
        internal Pen Pen { get; set; }

        protected override void OnRender(DrawingContext drawingContext)
        {
            ChartPlotter plotter = Parent as ChartPlotter;
            if (plotter == null || Points == null || Points.Count == 0)
            {
                return;
            }
            Rect visible = plotter.Viewport.Visible;
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                for (int i = 0; i < Points.Count; i++)
                {
                    Point screen = new Point(
                        (Points[i].X - visible.X) / visible.Width * ActualWidth,
                        ActualHeight - (Points[i].Y - visible.Y) / visible.Height * ActualHeight);
                    if (i == 0)
                    {
                        context.BeginFigure(screen, false, false);
                    }
                    else
                    {
                        context.LineTo(screen, true, true);
                    }
                }
            }
            drawingContext.DrawGeometry(null, Pen, geometry);
        }
    }
}
