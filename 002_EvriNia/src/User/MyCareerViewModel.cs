/*
 * Loads the signed-in user's career tasks when the screen loads, showing the main progress
 * meanwhile, and wraps each task in a CareerTaskViewModel with the user's unit system.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using alroVel.User;
using EvriNia.Main;

namespace EvriNia.User
{
    /// <summary>
    /// The signed-in user's career tasks with the user's progress.
    /// </summary>
    public class MyCareerViewModel : ViewModelBase
    {
        private readonly dravivioUsersManager _usersManager = IoC.Get<dravivioUsersManager>();
        private IList<CareerTaskViewModel> _tasks;

        public IList<CareerTaskViewModel> Tasks
        {
            get { return _tasks; }
            private set
            {
                _tasks = value;
                NotifyOfPropertyChange("Tasks");
            }
        }

        protected override async void DoLoad()
        {
            base.DoLoad();
            // Progress is hidden again before the result is checked, so it goes away on a failed
            // load too.
            _messenger.PublishOnUIThread(MainProgressMessage.Show);
            dravivioUserCareerTask[] tasks = await _usersManager.GetCareerTasks();
            _messenger.PublishOnUIThread(MainProgressMessage.Hide);
            // A null array counts as a failed load: an error asks to try again and Tasks keeps its
            // old value.
            if (tasks == null)
            {
                NotificationError(Properties.Resources.errInternetTryAgain);
                return;
            }
            Tasks = tasks.Select(t => new CareerTaskViewModel(t, _usersManager.LoggedUser.UnitSystem, _messenger)).ToList();
        }
    }
}
