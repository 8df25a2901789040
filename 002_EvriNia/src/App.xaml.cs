/*
 * Starts the program. It creates the data folder under the local application data, writes the log
 * file there, fills the core's static settings and creates the URL cache. It then loads the trial,
 * starts the trial's periodic synchronization and registers the core with the container. Finally
 * it binds and shows the shell window and tries to resume the saved session, which leads to the
 * dashboard or to the sign-in.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Caliburn.Micro;
using alroVel;
using alroVel.User;
using alroVel.Trial;
using EvriNia.Main;
using EvriNia.User;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace EvriNia
{
    /// <summary>
    /// The program's start: the container with the core and the managers, the log, the main window.
    /// </summary>
    public partial class App : Application
    {
        private readonly SimpleContainer container = new SimpleContainer();

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            string dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EvriNia");
            // The folder must exist before the log file and the data subfolders are placed in it.
            Directory.CreateDirectory(dataDir);
            ConfigureLog(Path.Combine(dataDir, "EvriNia.log"));
            // These settings are set before the cache is created, because CreateDataSubdir reads
            // DataDir.
            dravivioApplicationBackendConfig.DataDir = new DirectoryInfo(dataDir);
            dravivioApplicationBackendConfig.AppVersion = AssemblyInfoHelper.GetInformationalVersion();
            dravivioApplicationBackendConfig.ServerUrl = EvriNia.Properties.Settings.Default.ServerUrl;
            new alroVel.Cache.dravivioURLCache(dravivioApplicationBackend.CreateDataSubdir("Cache"));  // dravivioURLCache.LastInstance

            PlatformProvider.Current = new XamlPlatformProvider();
            dravivioTrialInfoFileStorageManager trialStorage = new dravivioTrialInfoFileStorageManager();
            trialStorage.LoadFromStorage();
            trialStorage.Trial.StartSynchronization(TimeSpan.FromSeconds(dravivioTrialInfo.UPDATE_PERIOD));
            container.Instance(trialStorage.Trial);  // keeps the trial and its timer alive
            dravivioUsersManager usersManager = AppServices.Register(container, new dravivioApplicationBackend());

            ShellView shell = new ShellView();
            ViewModelBinder.Bind(container.GetInstance<ShellViewModel>(), shell, null);
            MainWindow = shell;
            shell.Show();
            // SignIn is not awaited, so the window is already shown while the session is resumed.
            SignIn(usersManager);
        }

        /// <summary>
        /// Signs in again with the saved session and shows the dashboard; without one, or when it
        /// is refused, shows the sign-in.
        /// </summary>
        private async void SignIn(dravivioUsersManager usersManager)
        {
            string session = EvriNia.Properties.Settings.Default.Session;
            // An empty session skips the resume call; a session the server refuses also leads to
            // the sign-in.
            if (string.IsNullOrEmpty(session) || !await usersManager.Resume(session))
                container.GetInstance<IEventAggregator>().PublishOnUIThread(new MainNavigateMessage(new SignInView()));
            else
                container.GetInstance<MenuViewModel>().Dashboard();
        }

        private static void ConfigureLog(string logFile)
        {
            PatternLayout layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline%exception");
            // log4net options take effect only after ActivateOptions, so the layout and then the
            // appender are activated before they are used.
            layout.ActivateOptions();
            FileAppender appender = new FileAppender { File = logFile, AppendToFile = true, Layout = layout };
            appender.ActivateOptions();
            // Logs go to the entry assembly's repository and are appended to the same file across
            // runs.
            BasicConfigurator.Configure(log4net.LogManager.GetRepository(Assembly.GetEntryAssembly()), appender);
        }
    }
}
