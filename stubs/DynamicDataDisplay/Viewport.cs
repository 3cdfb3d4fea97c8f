// Stand-in for the DynamicDataDisplay chart library (not served by NuGet): only what CalvoVel calls.
using System.Windows;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// The data rectangle that a plotter shows. After FitToView it keeps fitting the points of
    /// every graph as they arrive.
    /// </summary>
    public class Viewport
    {
        private readonly ChartPlotter plotter;
        private bool fit_to_view;
        private Rect data_bounds = Rect.Empty;

        internal Viewport(ChartPlotter plotter)
        {
            this.plotter = plotter;
        }

        internal Rect Visible { get; private set; } = new Rect(0, 0, 1, 1);

        public void FitToView()
        {
            fit_to_view = true;
            data_bounds = Rect.Empty;
            foreach (UIElement child in plotter.Children)
            {
                LineGraph graph = child as LineGraph;
                if (graph != null)
                {
                    foreach (Point p in graph.Points)
                    {
                        data_bounds.Union(p);
                    }
                }
            }
            Refresh();
        }

        internal void PointAdded(Point p)
        {
            data_bounds.Union(p);
            Refresh();
        }

        private void Refresh()
        {
            if (fit_to_view && !data_bounds.IsEmpty)
            {
                Rect visible = data_bounds;
                // A single point or a flat line still needs a width and height to scale by.
                if (visible.Width == 0) visible.Inflate(0.5, 0);
                if (visible.Height == 0) visible.Inflate(0, 0.5);
                Visible = visible;
            }
            foreach (UIElement child in plotter.Children)
            {
                child.InvalidateVisual();
            }
        }
    }
}
