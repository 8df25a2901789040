using EvriNia.Routes;
using System.Windows;
using System.Windows.Controls;
using alroVel;
using alroVel.Os;
using log4net;
using alroVel.PacketSender;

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
