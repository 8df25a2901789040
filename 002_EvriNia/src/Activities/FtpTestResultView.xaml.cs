/*
 * Code-behind for a WPF user control that only loads its XAML-defined layout when constructed.
 */
using EvriNia.Routes;
using System.Windows;
using System.Windows.Controls;
using alroVel;
using log4net;

namespace EvriNia.Activities
{
    public partial class FtpTestResultView : UserControl
    {
        public FtpTestResultView()
        {
            InitializeComponent();
        }
    }
}
