using System.Windows.Controls;
using alroVel.Activity;
using EvriNia.Controls;

namespace EvriNia.Activities.Detail
{
    /// <summary>
    /// The tabs of one ride's detail; after a route ride it opens on rating the route.
    /// </summary>
    public partial class ActivityDetailView : UserControl
    {
        public ActivityDetailView(dravivioActivity activity, bool fromRouteTraining)
        {
            InitializeComponent();
            this.BindModel(new ActivityDetailViewModel(activity, fromRouteTraining));
        }
    }
}
