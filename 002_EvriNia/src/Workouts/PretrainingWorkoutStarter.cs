using System.Reflection;
using System.Windows;
using Caliburn.Micro;
using EvriNia.Controls;
using EvriNia.Main;

namespace EvriNia.Workouts
{
    /// <summary>
    /// Shows the pre-training of the backend's workout of an id (an activity's IntervalId, a
    /// career task's or notification's value).
    /// </summary>
    public class PretrainingWorkoutStarter
    {
        static ILog log = alroVel.dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        private readonly IEventAggregator _messenger = IoC.Get<IEventAggregator>();

        public void Start(int id)
        {
            FrameworkElement view = new PretrainingWorkoutView();
            view.BindModel(new PretrainingWorkoutViewModel(id));
            _messenger.PublishOnUIThread(new MainNavigateMessage(view));
        }

        public void Start(string strId)
        {
            int id;
            // A non-numeric id is logged and shown as an error.
            if (!int.TryParse(strId, out id))
            {
                log.Error("Workout id=" + strId);
                _messenger.PublishOnUIThread(NotificationMessage.Error("Workout id=" + strId));
                return;
            }
            Start(id);
        }
    }
}
