/*
 * Code-behind for a graph control. Besides loading the XAML, it resets every axis of the plot
 * named Graph on a preview mouse double-click, which undoes any zoom or pan.
 */
using OxyPlot.Axes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace EvriNia.Activities
{
    /// <summary>
    /// Interaction logic for StaticGraphView.xaml
    /// </summary>
    public partial class StaticGraphView : UserControl
    {
        public StaticGraphView()
        {
            this.InitializeComponent();
        }

        private void Graph_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Graph.ResetAllAxes();
        }
    }
}
