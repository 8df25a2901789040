/*
 * Runs a route ride in a separate viewer process and links it to the local riders through an IPC
 * server. StartAR starts the server, launches the process with the server's port, hides the main
 * window and arms a one-shot check that stops everything if no connection has been accepted after
 * 20 seconds. A background loop splits the incoming stream into UnityMessage commands and handles
 * each on its own task. On connected it sends the setup data and starts the riders, whose value
 * changes flow back as update_rider samples. When the process exits, the riders stop, the server
 * is disposed and the main window returns.
 */
using alroVel;
using alroVel.Activity;
using alroVel.Device;
using alroVel.Route;
using alroVel.Route.RouteRecords;
using alroVel.Synchronization;
using alroVel.Training.AR;
using alroVel.User;
using log4net;
using Sydenor.Translations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using EvriNia.AR.Shared;
using EvriNia.AR.Shared.Data;
using EvriNia.Helper;
using EvriNia.Main;
using EvriNia.Properties;
using EvriNia.Routes;

namespace EvriNia.AR
{
    public class ARRouteTraining
    {
        private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        /// <summary>
        /// Milliseconds before the one-shot health check: 20000 gives the viewer 20 seconds to
        /// connect to the IPC server.
        /// </summary>
        private const int HealthCheckTime = 20000;

        /// <summary>
        /// Raised at the end of UnityProcess_Exited with null arguments. The window work has only
        /// been queued to the dispatcher by then, so handlers may run before the main window is
        /// shown again.
        /// </summary>
        public event TypedEventHandler<ARRouteTraining, object> Exited;


        /// <summary>
        /// Local riders keyed by user Id. IDs in set_slope, set_power and set_gear messages are
        /// looked up here, and the constructor adds only the main user.
        /// </summary>
        private readonly Dictionary<int, dravivioTrainingARLocalUser> users = new Dictionary<int, dravivioTrainingARLocalUser>();

        private readonly Caliburn.Micro.IEventAggregator messenger;
        private readonly dravivioActivityManager activityManager;
        private readonly dravivioTrainingARLocalUser mainUser;
        private readonly dravivioRoute route;
        private readonly List<dravivioRouteRecord> virtualPartners;
        private readonly bool race;
        private readonly AREnvironmentDataConverter environmentDataConverter;
        private readonly RiderDataFactory riderDataFactory;
        private readonly VideoTypeSelection videoTypeSelection;

        private readonly ARIpcServer server;
        private readonly ARProcess unityProcess;
        private readonly System.Threading.Timer healthCheckTimer;
        /// <summary>
        /// Keeps partial input between reads, so a message split across two reads is parsed once
        /// its tail arrives. Only the read loop uses it.
        /// </summary>
        private readonly UnityMessageParser messageParser = new UnityMessageParser();

        public ARRouteTraining(dravivioUser mainUser, dravivioRoute route, List<dravivioRouteRecord> virtualPartners, VideoTypeSelection videoTypeSelection, bool race)
        {
            this.route = route;
            this.virtualPartners = virtualPartners;
            this.videoTypeSelection = videoTypeSelection;
            this.race = race;

            // Both services come from the Caliburn.Micro IoC container, so the container must be
            // set up before an instance is constructed.
            messenger = Caliburn.Micro.IoC.Get<Caliburn.Micro.IEventAggregator>();
            activityManager = Caliburn.Micro.IoC.Get<dravivioActivityManager>();
            
            // The wrapper is stored under the plain user's Id, the same Id that update_rider
            // samples carry for this rider.
            this.mainUser = new dravivioTrainingARLocalUser(mainUser, activityManager);
            users.Add(mainUser.Id, this.mainUser);

            environmentDataConverter = new AREnvironmentDataConverter(mainUser);
            riderDataFactory = new RiderDataFactory();

            server = new ARIpcServer();

            unityProcess = new ARProcess();
            
            // Created disarmed: a due time and period of -1 (Timeout.Infinite) keep it from firing
            // until StartAR calls Change.
            healthCheckTimer = new System.Threading.Timer(HealthCheckTick, null, -1, -1);
        }

        /// <summary>
        /// Starts the viewer on the screen and hides the main window until the viewer exits.
        /// </summary>
        public void StartAR(ScreenInfo screen)
        {
            // The viewer's exit brings the main window back, so its handler comes with the window.
            unityProcess.Exited += UnityProcess_Exited;
            // StartViewer throws if the server or process fails to start. In that case the steps
            // below never run, so the window stays visible and the screen saver setting is
            // untouched.
            StartViewer(screen.UnityNumber);

            EvriNia.Helper.DisplayHelper.ScreenSaverEnable(false);

            Application.Current.MainWindow.Hide();

            // One-shot: due in 20000 ms, with period -1 so it does not repeat.
            healthCheckTimer.Change(HealthCheckTime, -1);
        }

        /// <summary>
        /// The part of StartAR without the window. Order matters: the server must listen before
        /// the process starts, because its port is passed on the command line. If the process
        /// fails to start, the server is disposed and the exception is rethrown.
        /// </summary>
        [VisibleForTestOnly]
        internal void StartViewer(int adapter)
        {
            // Runs before the server starts, so no message handler can see a user that is not yet
            // initialised.
            activityManager.ImportAllTrainings();

            foreach (dravivioTrainingARLocalUser user in users.Values)
            {
                user.Init();
            }

            try
            {
                server.Start();
            }
            catch (Exception ex)
            {
                log.Error("Cannot start IPC server on localhost.", ex);
                // The original exception is logged and wrapped in VTException. The viewer process
                // has not been started at this point.
                throw new VTException("Cannot start IPC server on localhost.", ex);
            }

            // The read loop runs on the thread pool and is not awaited. It starts before the
            // process, so it is already waiting to accept when the viewer connects.
            Task.Run(ServerReadAsync);

            unityProcess.ArgAdapter = adapter;
            unityProcess.ArgFullScreen = RideSettings.Default.Fullscreen;
            unityProcess.ArgPort = server.Port;
            unityProcess.ArgLogFilePath = SydenorIni.ARLogFile;
            unityProcess.ArgRouteTest = SydenorIni.ARRouteTest;

            try
            {
                unityProcess.Start();
            }
            catch (Exception)
            {
                server.Dispose();
                throw;
            }
        }

        /// <summary>
        /// The main part the viewer recorded for the main rider; null until the ride has stopped.
        /// </summary>
        [VisibleForTestOnly]
        internal dravivioActivity MainActivity
        {
            get { return mainUser.MainActivity; }
        }

        /// <summary>
        /// Only the riders and the process are stopped here. Timer, server, window and navigation
        /// cleanup live in UnityProcess_Exited, which calls UsersStop again.
        /// </summary>
        public void Stop()
        {
            UsersStop();
            unityProcess.Stop();
        }

        private void UnityProcess_Exited(object sender, EventArgs e)
        {
            // Disposing the timer keeps a pending health check from firing after the viewer has
            // gone. Disposing a Timer twice, here and in HealthCheckTick, is allowed.
            healthCheckTimer.Dispose();

            UsersStop();

            // Read after UsersStop, since the activity is only set once the ride has stopped. It
            // is captured in a local for the dispatcher callback.
            dravivioActivity activity = mainUser.MainActivity;

            server.Dispose();

            // Exited can arrive off the UI thread, so window and navigation work is queued to the
            // dispatcher. BeginInvoke returns without waiting for it.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Application.Current.MainWindow.Show();
                EvriNia.Helper.DisplayHelper.ScreenSaverEnable(true);

                // With no activity the window just reappears. Otherwise the detail view for the
                // recorded activity is opened.
                if (activity != null)
                {
                    messenger.PublishOnUIThread(new MainNavigateMessage(new Activities.Detail.ActivityDetailView(activity, true)));
                }
            }));

            Exited?.Invoke(this, null);
        }

        private void HealthCheckTick(object state)
        {
            // Disposed on the first tick, so the check runs exactly once whether or not the viewer
            // connected.
            healthCheckTimer.Dispose();

            // If the server reports an accepted connection, the check passes and nothing else
            // happens.
            if (server.AcceptReceived)
            {
                return;
            }

            log.Error("Timeout waiting for SydenorAR process to connect.");

            // Stop only ends the riders and the process. Restoring the window and disposing the
            // server are left to the exit handler.
            Stop();

            messenger.PublishOnUIThread(NotificationMessage.Error(Sydenor.Translations.General.arProcessTimeoutError));
        }

        private async Task ServerReadAsync()
        {
            await server.AcceptClient();

            // If accepting ended without a connection, the read loop never starts.
            if (!server.Connected)
            {
                return;
            }

            while (true)
            {
                var read = await server.Read();
                // A null read marks the end of the stream and ends the loop.
                if (read == null)
                {
                    break;
                }

                // New text is appended to whatever the parser left unparsed, then every complete
                // message is taken out.
                messageParser.AddInput(read);

                foreach (var message in messageParser.ParseAll())
                {
                    // Each message runs on its own pool task, so handlers for consecutive messages
                    // can overlap and finish in any order. The loop does not wait for them or
                    // observe their exceptions.
                    Task.Run(() => ProcessMessage(message));
                }
            }

            log.Debug("Client connection ended.");
        }

        /// <summary>
        /// Exceptions from handlers stay in the returned task, unobserved by the read loop.
        /// </summary>
        private async Task ProcessMessage(UnityMessage message)
        {
            if (message == null)
            {
                return;
            }

            // Guarded so the interpolated string is built only when debug logging is on.
            if (log.IsDebugEnabled)
            {
                log.Debug($"Processing message: {message.Command}");
            }

            switch (message.Command)
            {
                case UnityMessage.ConnectedCommand:
                    await ProcessConnected();
                    break;
                case UnityMessage.SetSlopeCommand:
                    ProcessSetSlope(message.Data);
                    break;
                case UnityMessage.SetPowerCommand:
                    ProcessSetPower(message.Data);
                    break;
                case UnityMessage.SetEnvironmentCommand:
                    ProcessSetEnvironment(message.Data);
                    break;
                case UnityMessage.QuitCommand:
                    Stop();
                    break;
                case UnityMessage.RiderGearChangedCommand:
                    ProcessGearChanged(message.Data);
                    break;
                // Commands not listed here, such as unity_paused, unity_resumed or save_activity,
                // are logged as unknown and otherwise ignored.
                default:
                    log.Error($"Unknown command: {message.Command}");
                    break;
            }
        }

        /// <summary>
        /// Sends setup in a fixed order, each write awaited before the next: environment, route,
        /// splits, then one add_rider per local user. Only after that are virtual partners sent in
        /// the background and the users started. As a result, update_rider samples for a rider
        /// never precede its add_rider.
        /// </summary>
        private async Task ProcessConnected()
        {
            // Send environment settings

            var environmentData = environmentDataConverter.GetData();
            await SendDataAsync(UnityMessage.SetEnvironmentCommand, environmentData);

            // Send route and splits

            RouteDataFactory routeDataFactory = new RouteDataFactory();

            // A single RouteDataFactory per connection builds both the route payload and the
            // splits payload.
            SetRouteData routeData = routeDataFactory.CreateRouteData(route, videoTypeSelection, race);
            await SendDataAsync(UnityMessage.SetRouteCommand, routeData);

            RouteSplitsData routeSplitsData = routeDataFactory.CreateRouteSplitsData(route);
            await SendDataAsync(UnityMessage.RouteSplitsCommand, routeSplitsData);

            //Send riders

            foreach (dravivioTrainingARLocalUser user in users.Values)
            {
                AddRiderData riderData = riderDataFactory.CreateRider(user);
                await SendDataAsync(UnityMessage.AddRiderCommand, riderData);
            }

            // Not awaited, so the users start while the add_virtual_rider messages are still being
            // built.
            Task.Run(SendVirtualPartners);

            UsersStart();
        }

        private void ProcessSetSlope(string data)
        {
            // A failed deserialization has already been logged in DeserializeData, so a null
            // result is simply dropped.
            SetSlopeData slopeData = DeserializeData<SetSlopeData>(data);
            if (slopeData == null)
            {
                return;
            }

            // Unknown IDs are logged by GetTrainingUser and the message is ignored.
            dravivioTrainingARLocalUser user = GetTrainingUser(slopeData.ID);
            if (user == null)
            {
                return;
            }

            user.SetSlope(slopeData.Slope);
        }

        private void ProcessSetPower(string data)
        {
            SetPowerData powerData = DeserializeData<SetPowerData>(data);
            if (powerData == null)
            {
                return;
            }

            dravivioTrainingARLocalUser user = GetTrainingUser(powerData.ID);
            if (user == null)
            {
                return;
            }

            // The float power is truncated toward zero, so 249.9 becomes 249 and -0.5 becomes 0.
            user.SetPower((int)powerData.power);
        }

        private void ProcessSetEnvironment(string data)
        {
            EnvironmentData environmentData = DeserializeData<EnvironmentData>(data);
            if (environmentData == null)
            {
                return;
            }

            environmentDataConverter.SetData(environmentData);
        }

        private void ProcessGearChanged(string data)
        {
            SetGearData gearData = DeserializeData<SetGearData>(data);
            if (gearData == null)
            {
                return;
            }

            dravivioTrainingARLocalUser user = GetTrainingUser(gearData.ID);
            if (user == null)
            {
                return;
            }

            user.SetBikeGear(gearData.gear);
        }

        private async Task SendVirtualPartners()
        {
            // A null or empty list sends no add_virtual_rider messages.
            if (virtualPartners == null || virtualPartners.Count <= 0)
            {
                return;
            }

            // All partners are built concurrently, and each is sent as soon as its data is ready.
            // They therefore go out in completion order rather than list order. The returned task
            // ends when every build has finished.
            await Task.WhenAll(virtualPartners.Select(async virtualPartner =>
            {
                var riderData = await riderDataFactory.CreateVirtualRider(virtualPartner);
                BeginSendData(UnityMessage.AddVirtualRiderCommand, riderData);
            }));
        }

        private void UsersStart()
        {
            foreach (dravivioTrainingARLocalUser user in users.Values)
            {
                // The handler is attached before Start, so no value change raised during Start is
                // missed.
                user.ValueChanged += ARRouteTraining_ValueChanged;
                user.Start();
            }
        }

        private void UsersStop()
        {
            foreach (dravivioTrainingARLocalUser user in users.Values)
            {
                // Runs from Stop and again from the exit handler, so each user's Stop can be
                // called more than once.
                user.Stop();
            }
        }

        private dravivioTrainingARLocalUser GetTrainingUser(int id)
        {
            // GetValueOrDefault gives null for a missing key instead of throwing, which becomes
            // the logged unknown-user case.
            dravivioTrainingARLocalUser user = users.GetValueOrDefault(id);
            if (user == null)
            {
                log.Error($"Unknown user {id}");
                return null;
            }

            return user;
        }

        [VisibleForTestOnly]
        internal static T DeserializeData<T>(string json) where T : class
        {
            try
            {
                // Any exception from the JSON reader is logged with the target type and turned
                // into a null result, so callers only check for null.
                return alroVel.IO.JsonHelper.LoadJsonFromString<T>(json);
            }
            catch (Exception ex)
            {
                log.Error($"Cannot deserialize data for: {typeof(T)}", ex);
            }

            return null;
        }

        [VisibleForTestOnly]
        internal static string SerializeData<T>(T data) where T : class
        {
            try
            {
                // A null result from here reaches BuildMessage, which sends it as data of length
                // 0.
                return alroVel.IO.JsonHelper.SaveJsonToString(data);
            }
            catch (Exception ex)
            {
                log.Error($"Cannot serialize data for: {typeof(T)}", ex);
            }

            return null;
        }

        private void ARRouteTraining_ValueChanged(dravivioTrainingARLocalUser trainingUser, dravivioDeviceAttributeValue deviceValue)
        {
            // Samples are dropped while no viewer is connected, for instance before accept or
            // after the connection ends.
            if (!server.Connected)
            {
                return;
            }

            // UTC seconds since the Unix epoch, with milliseconds in the fraction. A moment 90.25
            // seconds past the epoch gives 90.25.
            double time = (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;

            // Each change is sent at once as an update holding a single sample. Samples are not
            // batched.
            UpdateRiderData riderData = new UpdateRiderData
            {
                ID = trainingUser.User.Id,
                samples = new Sample[]
                {
                    new Sample
                    {
                        timestamp = time,
                        type = (int) deviceValue.Attribute,
                        value = deviceValue.Value
                    }
                }
            };

            BeginSendData(UnityMessage.UpdateRiderCommand, riderData);
        }

        /// <summary>
        /// Awaiting the write is what keeps the setup messages in order.
        /// </summary>
        private async Task SendDataAsync<T>(string command, T data) where T : class
        {
            string serializedData = SerializeData(data);
            await SendAsync(command, serializedData);
        }

        private async Task SendAsync(string command, string data)
        {
            string message = UnityMessage.BuildMessage(command, data);
            await server.WriteAsync(message);
        }

        private void BeginSendData<T>(string command, T data) where T : class
        {
            string serializedData = SerializeData(data);
            BeginSend(command, serializedData);
        }

        /// <summary>
        /// Fire-and-forget: the write runs on a pool task and its completion or exception is not
        /// observed. Ordering between separate calls is not enforced by this class.
        /// </summary>
        private void BeginSend(string command, string data)
        {
            string message = UnityMessage.BuildMessage(command, data);
            Task.Run(() => server.WriteAsync(message));
        }
    }
}
