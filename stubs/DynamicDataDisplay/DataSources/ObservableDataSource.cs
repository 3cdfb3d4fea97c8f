// Stand-in for the DynamicDataDisplay chart library (not served by NuGet): only what CalvoVel calls.
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;

namespace Microsoft.Research.DynamicDataDisplay.DataSources
{
    /// <summary>
    /// Points for a graph; a point appended from any thread is added on the dispatcher's thread,
    /// where the graph redraws.
    /// </summary>
    public class ObservableDataSource<T> : ObservableCollection<T>
    {
        public void AppendAsync(Dispatcher dispatcher, T item)
        {
            dispatcher.BeginInvoke(new Action(() => Add(item)));
        }
    }
}
