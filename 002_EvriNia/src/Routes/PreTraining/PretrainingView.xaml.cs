using System.Windows.Controls;
using alroVel.Route;
using EvriNia.Controls;

namespace EvriNia.Routes.PreTraining
{
    /// <summary>
    /// The pre-training of a route: its figures and video, the partners, and the start.
    /// </summary>
    public partial class PretrainingView : UserControl
    {
        public PretrainingView(dravivioRouteOverview route)
        {
            InitializeComponent();
            this.BindModel(new PretrainingViewModel(route));
        }
    }
}
