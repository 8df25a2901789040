/*
 * Registers the core, its managers and the screens' services in a Caliburn.Micro SimpleContainer,
 * then points IoC's lookups at that container. Managers the backend already owns (routes, online
 * races) go in as those same instances; the others are created here over the backend.
 * ChallengesViewModel takes its manager from IoC in a field initializer, so this must run before
 * any such screen is built.
 */
using Caliburn.Micro;
using alroVel;
using alroVel.AR;
using alroVel.Activity;
using alroVel.User;
using EvriNia.Main;

namespace EvriNia
{
    /// <summary>
    /// The core and the managers the screens take from IoC, as the program's start registers them.
    /// </summary>
    public static class AppServices
    {
        /// <summary>
        /// Registers the services over the backend and makes the container IoC's; the users manager
        /// signs the user in.
        /// </summary>
        public static dravivioUsersManager Register(SimpleContainer container, dravivioApplicationBackend backend)
        {
            container.Singleton<IEventAggregator, EventAggregator>();
            // The program's own backend, so every screen shares it instead of getting a new one.
            container.Instance(backend);
            container.Instance(new dravivioARDataManager());
            container.Instance(backend.Routes);
            container.Instance(new alroVel.Route.RouteVideo.dravivioRouteVideoManager());
            container.Instance(backend.OnlineRaceManager);
            container.Instance(new alroVel.Challenge.dravivioChallengeManager(backend));
            container.Instance(new alroVel.Workout.dravivioWorkoutManager(backend));
            container.Singleton<EvriNia.OnlineRaces.ServerTimeService>();
            container.Instance(new alroVel.Notification.dravivioNotificationManager(backend));
            container.Singleton<EvriNia.Controls.DialogService>();
            container.Singleton<alroVel.Logging.GA.TrackerService>();
            container.Singleton<EvriNia.Routes.RouteService>();
            // PerRequest builds a new view model on each resolve.
            container.PerRequest<EvriNia.Training.TrainerCheckViewModel>();
            container.PerRequest<EvriNia.OnlineRaces.OnlineRacesRightBarViewModel>();
            dravivioUsersManager usersManager = new dravivioUsersManager(backend);
            container.Instance(usersManager);
            // The handler runs on every resolve, so once another user signs in, the next resolve
            // gets that user's manager, not the one current at registration.
            container.Handler<dravivioActivityManager>(c => usersManager.ActivityManager);  // the signed-in user's
            container.Singleton<MenuViewModel>();
            container.Singleton<ShellViewModel>();
            // Until these are set, IoC has no container to resolve from.
            IoC.GetInstance = container.GetInstance;
            IoC.GetAllInstances = service => container.GetAllInstances(service, null);
            IoC.BuildUp = container.BuildUp;
            return usersManager;
        }
    }
}
