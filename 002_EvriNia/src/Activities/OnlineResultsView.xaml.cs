using EvriNia.Routes;
using System.Windows;
using System.Windows.Controls;
using alroVel;
using log4net;

namespace EvriNia.Activities
{
    public partial class FtpTestResultView : UserControl
    {
        /// <summary>
        /// Defined in this file despite its name; it holds only the generated initialisation.
        /// </summary>
        public FtpTestResultView()
        {
            InitializeComponent();
        }
    }
}
