/*
 * Code-behind for a WPF graph control that resets the graph's axes on double-click, plus a small
 * message type that carries a name fixed at construction.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using EvriNia.Activities.Detail;

namespace EvriNia.Activities.Detail
{
    /// <summary>
    /// Interaction logic for StaticGraphView.xaml
    /// </summary>
    public partial class StaticGraphView : UserControl
    {
        public StaticGraphView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A preview event tunnels, so this runs before the Graph element's own double-click
        /// handlers.
        /// </summary>
        private void Graph_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Graph.ResetAllAxes();
        }
    }

    public class RequestContentMessage
    {
        public string Name { get; private set; }

        public RequestContentMessage(string name)
        {
            this.Name = name;
        }
    }
}
