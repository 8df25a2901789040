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
    public class PretrainingWorkoutStarter : IdStarter
    {
        public PretrainingWorkoutStarter() : base("Workout")
        {
        }

        public override void Start(int id)
        {
            FrameworkElement view = new PretrainingWorkoutView();
            view.BindModel(new PretrainingWorkoutViewModel(id));
            _messenger.PublishOnUIThread(new MainNavigateMessage(view));
        }
    }
}
