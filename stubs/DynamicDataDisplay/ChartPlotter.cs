// Stand-in for the DynamicDataDisplay chart library (not served by NuGet): only what CalvoVel calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.DataSources;

[assembly: XmlnsDefinition("http://research.microsoft.com/DynamicDataDisplay/1.0", "Microsoft.Research.DynamicDataDisplay")]

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// A plot area whose children are line graphs, each stretched over the whole area and drawn
    /// through the one viewport.
    /// </summary>
    public class ChartPlotter : Grid
    {
        public ChartPlotter()
        {
            Viewport = new Viewport(this);
            ClipToBounds = true;
        }

        public Viewport Viewport { get; private set; }

        public LineGraph AddLineGraph(ObservableDataSource<Point> pointSource, Color color, double thickness, string description)
        {
            LineGraph graph = new LineGraph();
            graph.Points = pointSource;
            graph.Pen = new Pen(new SolidColorBrush(color), thickness);
            graph.ToolTip = description;
            pointSource.CollectionChanged += (sender, e) => Viewport.PointAdded((Point)e.NewItems[0]);
            Children.Add(graph);
            return graph;
        }
    }
}
