/*
 * The FTP test's screen, bound to a fresh test model.
 */
using System.Windows.Controls;
using EvriNia.Controls;

namespace EvriNia.OtherRides
{
    /// <summary>
    /// The FTP test's screen.
    /// </summary>
    public partial class FtpTestView : UserControl
    {
        public FtpTestView()
        {
            InitializeComponent();
            // Must follow InitializeComponent so Caliburn's conventions find the named controls.
            this.BindModel(new FtpTestViewModel());
        }
    }
}
