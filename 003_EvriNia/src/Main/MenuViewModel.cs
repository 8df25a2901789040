/*
 * Turns each menu choice into a new screen and asks the main window to show it by publishing a
 * MainNavigateMessage on the UI thread. Screens without a view model are created as views
 * directly; the others go through Navigate, which finds and binds their view first. The route
 * lists get a function rather than a result, so each list runs its own query. All actions share
 * the injected messenger, user manager and route manager.
 */
using System.Windows;
using Caliburn.Micro;
using System.Threading.Tasks;
using alroVel.Route;
using Microsoft.Win32;
using alroVel;
using alroVel.User;
using alroVel.Workout;
using EvriNia.Activities;
using EvriNia.Routes;
using EvriNia.Challenges;
using EvriNia.Settings;
using EvriNia.OtherRides;
using EvriNia.User;
using EvriNia.Workouts;

namespace EvriNia.Main
{
    /// <summary>
    /// The main menu (MenuView): each item navigates to its screen.
    /// </summary>
    public class MenuViewModel : PropertyChangedBase
    {
        private readonly IEventAggregator _messenger;
        private readonly dravivioUsersManager _usersManager;
        private readonly dravivioRouteManager _routes;

        public MenuViewModel(IEventAggregator messenger, dravivioUsersManager usersManager, dravivioRouteManager routes)
        {
            _messenger = messenger;
            _usersManager = usersManager;
            _routes = routes;
        }

        /// <summary>
        /// The latest activities; also shown after the sign-in.
        /// </summary>
        public void Dashboard()
        {
            Navigate(new LatestActivitiesViewModel());
        }

        public void Career()
        {
            _messenger.PublishOnUIThread(new MainNavigateMessage(new MyCareerView()));
        }

        public void AllRoutes()
        {
            Navigate(new RoutesViewModel(() => _routes.FindRoutes(new dravivioRouteManagerFindRequest())));
        }

        public void RoutesDownloaded()
        {
            // Downloaded routes come back synchronously; wrapping them in a completed task gives
            // all three route lists the same kind of function.
            Navigate(new RoutesViewModel(() => Task.FromResult(_routes.GetDownloadedRoutes())));
        }

        public void RoutesCreated()
        {
            // The user name is read when the list calls the function, not when the menu item is
            // clicked; the menu is only offered while a user is signed in.
            Navigate(new RoutesViewModel(() => _routes.FindRoutes(new dravivioRouteManagerFindRequest() { Owner = _usersManager.LoggedUser.UserName })));
        }

        public void AllWorkouts()
        {
            Navigate(new WorkoutsViewModel());
        }

        /// <summary>
        /// The pre-training of a .zwo file's workout; a file that can't be read shows why.
        /// </summary>
        public void ImportWorkout()
        {
            OpenFileDialog dialog = new OpenFileDialog() { Filter = "Workout files (*.zwo)|*.zwo" };
            // ShowDialog returns null or false when the dialog is cancelled or closed, and nothing
            // is imported then.
            if (dialog.ShowDialog() != true)
                return;
            dravivioWorkout workout;
            try
            {
                workout = dravivioWorkoutZwoReader.Read(dialog.FileName);
            }
            catch (alroVelException e)
            {
                _messenger.PublishOnUIThread(NotificationMessage.Error(e.Message));
                return;
            }
            Navigate(new PretrainingWorkoutViewModel(workout, false));
        }

        public void TrainingPeaksWOD()
        {
            Navigate(new TrainingPeaksViewModel());
        }

        public void FreeRide()
        {
            _messenger.PublishOnUIThread(new MainNavigateMessage(new FreeRideView()));
        }

        public void FtpTest()
        {
            _messenger.PublishOnUIThread(new MainNavigateMessage(new FtpTestView()));
        }

        public void Challenges()
        {
            _messenger.PublishOnUIThread(new MainNavigateMessage(new ChallengesView()));
        }

        public void Activities()
        {
            Navigate(new ActivitiesViewModel());
        }

        public void Settings()
        {
            Navigate(new SettingsViewModel());
        }

        /// <summary>
        /// Shows the screen of a view model: its view, bound to it.
        /// </summary>
        private void Navigate(object viewModel)
        {
            FrameworkElement view = (FrameworkElement)ViewLocator.LocateForModel(viewModel);
            // Binding sets the view's DataContext, which the main window inspects for ICanGoBack,
            // so it has to happen before the message is published.
            ViewModelBinder.Bind(viewModel, view, null);
            _messenger.PublishOnUIThread(new MainNavigateMessage(view));
        }

        /// <summary>
        /// Signs out, forgets the saved session and shows the sign-in.
        /// </summary>
        public void Logout()
        {
            // Signing out before navigating matters: the main window re-reads Menu and RightBar
            // when its content changes, and with no logged user Menu is null and no notifications
            // bar is added.
            _usersManager.SignOut();
            EvriNia.Properties.Settings.Default.Session = null;
            EvriNia.Properties.Settings.Default.Save();
            _messenger.PublishOnUIThread(new MainNavigateMessage(new SignInView()));
        }
    }
}
