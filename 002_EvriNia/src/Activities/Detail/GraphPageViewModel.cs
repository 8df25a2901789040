/*
 * Holds the graph for one activity's detail page. On load it asks over the messenger for the
 * "graph" content. When a Messages.SetActivityMessage arrives, it builds a StaticGraphViewModel
 * for that activity and exposes it through Graph.
 */
using System.Windows;
using Caliburn.Micro;
using alroVel;
using alroVel.Activity;

namespace EvriNia.Activities.Detail
{
    public class GraphPageViewModel : SubscribedViewModelBase, IHandle<Messages.SetActivityMessage>
    {
        private StaticGraphViewModel _graph;

        public StaticGraphViewModel Graph
        {
            get { return _graph; }
            set
            {
                // Only a different instance raises the change notification.
                if (_graph != value)
                {
                    _graph = value;
                    NotifyOfPropertyChange("Graph");
                }
            }
        }

        #region Base overrides

        protected override void DoLoad()
        {
            base.DoLoad();

            _messenger.PublishOnUIThread(new Messages.RequestContentMessage("graph"));
        } //DoLoad()

        #endregion

        #region IHandle<Messages.SetActivityMessage> Members

        public void Handle(Messages.SetActivityMessage message)
        {
            // An activity whose timeseries lasts zero seconds or less leaves Graph as it was, so
            // Graph stays null if nothing was set before.
            if (message.Activity.TimeseriesDuration().TotalSeconds > 0)
            {
                Graph = new StaticGraphViewModel(message.Activity);
            } //if we are all set!
        }

        #endregion
    } //class GraphPageViewModel
} //ns Evrinia.Activities.Detail
