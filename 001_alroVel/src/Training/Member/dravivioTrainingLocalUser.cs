/*
 * Records one local rider's indoor session into activities. It subscribes to the training's phase
 * events, a device values reader and any remote controls. On each training time tick it drives
 * trainer resistance, checks pedaling and appends one sample per elapsed second to the running
 * activity's timeseries. Warm-up, main part and cool-down each get their own activity, and
 * distance and speed are estimated from power. At phase ends an activity is imported, saved when
 * the training is cancelled, or deleted. Dispose unsubscribes and leaves the trainer in power mode
 * at 100 W.
 */
using alroVel.Activity;
using alroVel.Activity.Statistic;
using alroVel.Device;
using alroVel.Device.Command;
using alroVel.Device.Controller;
using alroVel.Device.PedalData;
using alroVel.Device.ValueReader;
using alroVel.Properties;
using alroVel.Route;
using alroVel.User;
using alroVel.User.Bike;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace alroVel.Training.Member
{
    public class dravivioTrainingLocalUser : dravivioTrainingMember, dravivioITrainingLocalUser, IDisposable
    {
        /// <summary>
        /// Minimum number of seconds between backup saves of the main activity in
        /// WriteValuesToActivity.
        /// </summary>
        private const int BACKUP_INTERVAL_IN_SEC = 30;
        /// <summary>
        /// A pause is recorded as an activity pause only if it lasts longer than this many seconds.
        /// </summary>
        private const double MIN_PAUSE_DURATION = 1;
        /// <summary>
        /// Power in watts. It is returned as the default hot-calibration resume power and set on
        /// the trainer at Dispose.
        /// </summary>
        private const int HOTCALIBRATION_DEFAULT_RESUME_POWER = 100;
        private static readonly ILog log = dravivioLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod());
        public delegate void MemberRemoteControlAction(dravivioTrainingLocalUser member, RemoteControlActionType action);
        public event GenericValueAction<dravivioPedalingChange> PedalingChanged
        {
            add { _PedalingChanged += value; }
            remove { _PedalingChanged -= value; }
        }

        public event MemberRemoteControlAction RemoteControlAction
        {
            add { _RemoteControlAction += value; }
            remove { _RemoteControlAction -= value; }
        }

        /// <summary>
        /// Tracks pedaling state transitions. PedalingCheck feeds it and raises PedalingChanged
        /// only when it reports a change.
        /// </summary>
        protected dravivioPedalingChangeChecker pedalingChecker = new dravivioPedalingChangeChecker();

        protected dravivioWeakEvent<GenericValueAction<dravivioPedalingChange>> _PedalingChanged;
        protected dravivioWeakEvent<MemberRemoteControlAction> _RemoteControlAction;

        protected dravivioBike bike;
        protected dravivioUser user;

        protected dravivioActivity warmUpActivity;
        protected dravivioActivity mainActivity;
        protected dravivioActivity coolDownActivity;

        private dravivioActivityManager activityManager;

        protected dravivioDeviceTrainer trainer;
        protected dravivioDeviceIndoorValuesReader reader;

        /// <summary>
        /// One timeseries per attribute, and the same objects are added to the running activity's
        /// Timeseries list. StartTraining clears the dictionary at each phase start, so each
        /// phase's activity gets its own series.
        /// </summary>
        private Dictionary<dravivioAttribute, dravivioActivityTimeseries> atributeValues = new Dictionary<dravivioAttribute, dravivioActivityTimeseries>();

        /// <summary>
        /// MinValue means nothing has been saved yet, so the first write that qualifies for a
        /// backup saves at once.
        /// </summary>
        private DateTime _lastSaveTime = DateTime.MinValue;
        /// <summary>
        /// Elapsed seconds at the last distance update. The gap to the current time, multiplied by
        /// the speed, gives the distance to add.
        /// </summary>
        protected double _lastElapsedTime = 0;

        protected double _elapsedDistance = 0;
        protected double _speed = 0;

        /// <summary>
        /// MinValue means no pause is pending. TrainingPaused sets it, and the next
        /// WriteValuesToActivity call reads it and resets it.
        /// </summary>
        private DateTime pauseStartTime = DateTime.MinValue;

        protected dravivioActivityLap currentLap;
        protected dravivioActivityLap previousLap;

        public bool IsPedaling
        {
            get { return pedalingChecker.IsPedaling; }
        }

        private bool _resistanceControlDisconnected;

        /// <summary>
        /// One-shot timer that confirms a resistance device disconnection after 5 seconds. It is
        /// null when no confirmation is pending.
        /// </summary>
        public Timer resistanceDisconnectTimer;

        /// <summary>
        /// Number of per-second samples in each timeseries. New series are backfilled with NaN so
        /// that every series keeps this length.
        /// </summary>
        protected int valuesCount = 0;

        /// <summary>
        /// Upper bound on any speed from GetSpeedFromWat.
        /// </summary>
        protected const double MAX_SPEED = 20;
        protected const double MAX_SPEED_STEP = 1;

        protected dravivioWeakEvent<dravivioDevicePedalCheck.PedalAdvanceDataAction> _OnAdvanceDataReceived;

        public event dravivioDevicePedalCheck.PedalAdvanceDataAction OnAdvanceDataReceived
        {
            add { _OnAdvanceDataReceived += value; }
            remove { _OnAdvanceDataReceived -= value; }
        }

        public dravivioTrainingLocalUser(dravivioTraining training, dravivioUser user, dravivioActivityManager activityManager) : base(training)
        {
            // A missing manager, or one that belongs to a different user, is replaced with a
            // file-based manager for this user.
            if (activityManager == null || activityManager.User != user)
                this.activityManager = new dravivioActivityFileBasedManager(user);
            else
                this.activityManager = activityManager;

            // warmUpActivity is still null here, so mainActivity starts null and is created when
            // the training starts.
            Init(training, user, warmUpActivity);
        }

        public dravivioTrainingLocalUser(dravivioTraining training, dravivioUser user, dravivioActivity activity) : base(training)
        {
            this.activityManager = new dravivioActivityFileBasedManager(user);
            Init(training, user, activity);
        }

        /// <summary>
        /// Subclasses can change what counts as pedaling. By default, any positive power does.
        /// </summary>
        protected virtual bool CheckIsPedaling(double powerValue)
        {
            return powerValue > 0;
        }

        private void PedalingCheck(double powerValue)
        {
            bool localPedaling = false;
            // A reading of double.MinValue is treated as not pedaling without asking
            // CheckIsPedaling.
            if (powerValue > double.MinValue)
                localPedaling = CheckIsPedaling(powerValue);

            dravivioPedalingChange pedalingChange;
            // Pedaling is checked against wall-clock time, and not pedaling against training
            // elapsed time. A null result means no state change, so no event is raised.
            if (localPedaling)
                pedalingChange = pedalingChecker.CheckPedaling(DateTime.Now);
            else
                pedalingChange = pedalingChecker.CheckNotPedaling(training.ElapsedAnyTime);

            if (pedalingChange == null)
                return;

            CallEvent(_PedalingChanged, pedalingChange);
        }

        public dravivioActivity Activity
        {
            get { return mainActivity; }
        }

        public bool ResistanceControlDisconnected
        {
            get { return _resistanceControlDisconnected; }

            private set
            {
                // The equality guard stops repeated notifications when the timer and the status
                // handler write the same value.
                if (_resistanceControlDisconnected == value)
                    return;

                _resistanceControlDisconnected = value;
                OnPropertyChanged("ResistanceControlDisconnected");
            }
        }

        public dravivioActivityLap CurrentLap
        {
            get { return currentLap; }
        }
        public dravivioActivityLap PreviousLap
        {
            get { return previousLap; }
        }

        /// <summary>
        /// Cool-down wins over main, and main wins over warm-up. This is the activity that samples,
        /// pauses and pedal data are written to.
        /// </summary>
        public dravivioActivity RunningActivity
        {
            get
            {
                if (coolDownActivity != null)
                    return coolDownActivity;
                else if (mainActivity != null)
                    return mainActivity;
                else
                    return warmUpActivity;
            }
        }

        public virtual void SetUpDeviceResistanceText()
        {
            if (DeviceController == null)
                return;

            // Both checks run, so if both phases report active, the cool-down resistance is what
            // the display shows.
            if (training.WarmUpActive)
            {
                DeviceController.ResistanceText = training.WarmUpResistance.ToString();
            }
            if (training.CoolDownActive)
            {
                DeviceController.ResistanceText = training.CoolDownResistance.ToString();
            }
        }

        public virtual bool CreateLap()
        {
            if (!training.IsStarted)
                return false;

            // A current lap with a duration under 1 is not closed, so rapid repeated calls add no
            // empty laps.
            if (currentLap != null && currentLap.Duration < 1)
                return false;

            dravivioActivityLap lap = new dravivioActivityLap();

            // The current lap is closed with final statistics before the new lap starts at the
            // same elapsed time and distance.
            if (currentLap != null)
                UpdateCurrentLap(true);
            lap.StartTime = lap.EndTime = training.ElapsedTime;
            lap.StartDistance = lap.EndDistance = ElapsedDistance;
            lap.Statistic = new dravivioActivityStatistic(user);
            // This needs mainActivity to be set, which training_TrainingStarted does before
            // calling this method. Example: with two laps already present, the new lap is named
            // Lap 3.
            lap.Name = String.Format("Lap {0}", mainActivity.Laps.Count + 1);
            mainActivity.Laps.Add(lap);

            previousLap = currentLap;
            currentLap = lap;

            return true;
        }

        private void Init(dravivioTraining training, dravivioUser user, dravivioActivity activity)
        {
            this.user = user;
            this.bike = user.Bike;
            this.mainActivity = activity;

            trainer = user.DeviceManager.Trainer;
            // The user's device manager must provide a trainer, since its type is read here and it
            // is used throughout the class.
            log.Info(String.Format("Local training rider init: user: {0}, trainer: {1}", user.Id, trainer.TrainerType));

            foreach (dravivioDevice device in user.DeviceManager.Devices)
            {
                log.Info(String.Format("Device included name: {0}, main type: {1}, type: {2}", device.Name, device.MainType, device.GetType()));
            }

            training.WarmUpStarted += training_WarmUpStarted;
            training.WarmUpFinished += training_WarmUpFinished;

            training.CoolDownStarted += training_CoolDownStarted;
            training.CoolDownFinished += training_CoolDownFinished;

            training.TrainingResume += training_TrainingResume;
            training.TrainingPaused += training_TrainingPaused;

            if (trainer.ResistanceControllerDevice != null)
            {
                // The initial disconnection state is taken straight from the connection status,
                // without the 5-second delay used for later changes.
                ResistanceControlDisconnected = trainer.ResistanceControllerDevice.ConnectionStatus != dravivioDeviceConnectionStatus.DeviceConnected;
                trainer.ResistanceControllerDevice.ConnectionStatusChanged += ResistanceControllerDevice_ConnectionStatusChanged;
            }

            reader = new dravivioDeviceIndoorValuesReader(user.DeviceManager, trainer);
            reader.ValueChanged += Reader_ValueChanged;
            reader.PedalController.OnAdvanceDataReceived += PedalController_OnAdvanceDataReceived;

            // When an existing activity is continued, its series are reused and the sample count
            // becomes the length of its longest series.
            if (activity != null)
            {
                foreach (dravivioActivityTimeseries ts in activity.Timeseries)
                {
                    atributeValues.Add(ts.Attribute, ts);
                    valuesCount = Math.Max(valuesCount, ts.Values.Count);
                }

                //doplnime hodnotami po predchozi aktivitu, aby vsechny minuty byli stejne dlouhe (tak jak to chce dalsi knihovna)
                foreach (dravivioActivityTimeseries ts in activity.Timeseries)
                {
                    // After this loop every series has valuesCount entries, which
                    // WriteValuesToActivity relies on when it appends one value per series for
                    // each second.
                    while (ts.Values.Count != valuesCount)
                        ts.AddValue(float.NaN);
                }

                activity.SportId = 8;
                activity.DeviceType = trainer.TrainerType.GetFullName();
            }

            //remote control
            foreach (dravivioDevice device in user.DeviceManager.Devices)
            {
                dravivioIDeviceRemoteControl remControl = device.RemoteControl;
                if (remControl != null)
                    remControl.onRemoteControlAction += remControl_onRemoteControlAction;
            }
        }

        private void ResistanceControllerDevice_ConnectionStatusChanged(dravivioDevice dev)
        {
            bool newConnectionStatusProblem = trainer.ResistanceControllerDevice.ConnectionStatus != dravivioDeviceConnectionStatus.DeviceConnected;
            // A disconnection is reported only if it still holds when the timer fires 5 seconds
            // later, and the callback re-reads the status at that point. A reconnection cancels
            // any pending timer and is reported at once.
            if(newConnectionStatusProblem && !ResistanceControlDisconnected)
            {
                if(resistanceDisconnectTimer == null)
                {
                    // Timer(callback, null, 5000, Timeout.Infinite) fires once on a thread-pool
                    // thread, so the property change it causes is raised off the caller's thread.
                    resistanceDisconnectTimer = new Timer(x =>
                    {
                        ResistanceControlDisconnected = trainer.ResistanceControllerDevice.ConnectionStatus != dravivioDeviceConnectionStatus.DeviceConnected;
                        resistanceDisconnectTimer = null;
                    }, null, 5000, Timeout.Infinite);
                }
            }else if(!newConnectionStatusProblem)
            {
                if(resistanceDisconnectTimer != null)
                {
                    resistanceDisconnectTimer.Dispose();
                    resistanceDisconnectTimer = null;
                }

                ResistanceControlDisconnected = trainer.ResistanceControllerDevice.ConnectionStatus != dravivioDeviceConnectionStatus.DeviceConnected;
            }
        }

        public virtual float GetHotCalibrationResumePower()
        {
            return HOTCALIBRATION_DEFAULT_RESUME_POWER;
        }

        protected void SetDeviceControllerText(String text)
        {
            if (DeviceController != null)
            {
                DeviceController.TrainingDisplayText = text;
            }
        }

        private void Reader_ValueChanged(dravivioAttributeValue val)
        {
            // Power readings feed the pedaling check. Reader speed is not forwarded, because
            // RecordValues publishes the speed computed from power instead.
            if (val.Attribute == dravivioAttribute.Power)
                PedalingCheck(val.Value);

            if (val.Attribute != dravivioAttribute.Speed)
                CallEvent(_ValueChanged, this, val);
        }

        private void training_TrainingPaused(dravivioTraining training)
        {
            DeviceController?.PauseTraining();
            // The wall-clock start of the pause is kept until the next value write turns it into a
            // pause record.
            pauseStartTime = DateTime.Now;
        }

        private void training_TrainingResume(dravivioTraining training)
        {
            DeviceController?.ResumeTraining();
        }

        protected virtual String GetActivityName()
        {
            return "Training";
        }

        protected virtual String GetWarmUpActivityName()
        {
            return String.Format("{0} - {1}", "Warm Up", GetActivityName());
        }

        protected virtual String GetCoolDownActivityName()
        {
            return String.Format("{0} - {1}", "Cool Down", GetActivityName());
        }

        protected virtual void training_CoolDownFinished(dravivioTraining training)
        {
            DeviceController?.EndTraining();

            FinishOrDeleteActivity(coolDownActivity);
        }

        protected virtual void training_CoolDownStarted(dravivioTraining training)
        {
            // StartTraining resets the sample count, the series and the distance, so each phase's
            // activity starts from zero.
            StartTraining();

            coolDownActivity = CreateNewActivityWithStatistic();
            coolDownActivity.ActivityName = GetCoolDownActivityName();
            coolDownActivity.ActivityType = dravivioActivity.dravivioActivityType.coolDown;
            coolDownActivity.TrainingType = dravivioTrainingType.FreeRide;
            coolDownActivity.SportId = 8;
            coolDownActivity.DeviceType = trainer.TrainerType.GetFullName();
            coolDownActivity.StartTime = DateTime.Now.Add(TimeSpan.FromSeconds(2));

            SetDeviceControllerText(coolDownActivity.ActivityName);
        }

        private void remControl_onRemoteControlAction(dravivioIDeviceRemoteControl remControl, RemoteControlActionType action)
        {
            CallEvent(_RemoteControlAction, this, action);
        }

        protected virtual void training_WarmUpStarted(dravivioTraining training)
        {
            StartTraining();

            warmUpActivity = CreateNewActivityWithStatistic();
            warmUpActivity.ActivityName = GetWarmUpActivityName();
            warmUpActivity.ActivityType = dravivioActivity.dravivioActivityType.warmUp;
            warmUpActivity.TrainingType = dravivioTrainingType.FreeRide;
            warmUpActivity.SportId = 8;
            warmUpActivity.DeviceType = trainer.TrainerType.GetFullName();
            warmUpActivity.StartTime = DateTime.Now.Subtract(TimeSpan.FromSeconds(2));

            SetDeviceControllerText(warmUpActivity.ActivityName);
        }

        protected virtual void training_WarmUpFinished(dravivioTraining training)
        {
            DeviceController?.EndTraining();

            FinishOrDeleteActivity(warmUpActivity);
        }

        public dravivioUser User
        {
            get { return user; }
        }

        public double ElapsedDistance
        {
            get { return _elapsedDistance; }
        }

        public double Speed
        {
            get { return _speed; }
        }

        protected double GetSpeedFromWat(double wat, double slope = 0)
        {
            // The mass passed in is rider weight plus bike weight, and the result is capped at
            // MAX_SPEED.
            return Math.Min(MAX_SPEED, dravivioRouteMath.GetSpeedFromWat(wat, user.Weight + bike.Weight, slope));
        }

        /// <summary>
        /// Speed and distance of the main part: the speed of a typical rider at the power read, on
        /// the slope, over the seconds since the last call.
        /// </summary>
        protected void UpdateSpeedAndDistance(double slope)
        {
            dravivioDeviceAttributeValue powerValue = reader.GetCurrentValueByAttribute(dravivioAttribute.Power);
            // Missing or invalid power gives speed 0, so the distance does not grow. Example:
            // speed 8 over 10 elapsed seconds adds 80.
            _speed = powerValue != null && powerValue.IsValid ? GetSpeedFromWat(powerValue.Value, slope) : 0;
            _elapsedDistance += (training.ElapsedTime - _lastElapsedTime) * _speed;
            _lastElapsedTime = training.ElapsedTime;
        }

        protected override void training_TrainingStarted(dravivioTraining training)
        {
            StartTraining();

            // An activity passed to the constructor is reused; otherwise a new one is created.
            if (mainActivity == null)
                mainActivity = CreateNewActivityWithStatistic();
            mainActivity.ActivityName = GetActivityName();
            mainActivity.SportId = 8;
            mainActivity.DeviceType = trainer.TrainerType.GetFullName();
            mainActivity.StartTime = DateTime.Now;

            SetDeviceControllerText(mainActivity.ActivityName);

            // Opens the first lap as soon as the main part starts.
            CreateLap();
        }

        protected dravivioActivity CreateNewActivityWithStatistic()
        {
            dravivioActivity newActivity = activityManager.CreateNewActivity();
            newActivity.ActivityStatistic = dravivioActivityFactory.CreateActivityStatistics(User, false);

            return newActivity;
        }

        /// <summary>
        /// final is true when the lap is being closed, and false for the running refresh on each
        /// sample write.
        /// </summary>
        protected virtual void UpdateCurrentLap(bool final)
        {
            currentLap.EndTime = training.ElapsedTime;
            currentLap.EndDistance = ElapsedDistance;

            currentLap.Statistic.Refresh(mainActivity, currentLap, final);
        }

        /// <summary>
        /// Null unless the resistance device implements the training-controller interface. Callers
        /// therefore use null-conditional calls.
        /// </summary>
        protected dravivioIDeviceTrainingController DeviceController
        {
            get
            {
                if (trainer == null || trainer.ResistanceControllerDevice == null)
                    return null;

                return trainer.ResistanceControllerDevice as dravivioIDeviceTrainingController;
            }
        }

        protected override void training_TrainingFinished(dravivioTraining training)
        {
            DeviceController?.EndTraining();

            // Skipped once the main activity is no longer NotFinished. DeleteActivity, for
            // example, sets the state to Finished.
            if (mainActivity.State == alroVel.Activity.dravivioActivityState.NotFinished)
            {
                mainActivity.Distance = (float)ElapsedDistance;

                // The open lap is closed with final statistics before the activity is finished.
                if (currentLap != null)
                    UpdateCurrentLap(true);

                FinishOrDeleteActivity(mainActivity);
            }
        }

        public void ImportRunningActivity()
        {
            dravivioActivity runningAct = RunningActivity;
            if (runningAct != null)
            {
                // Only an unfinished running activity is imported or deleted.
                if (runningAct.State == alroVel.Activity.dravivioActivityState.NotFinished)
                    ImportActivity(runningAct);
            }
        }

        public void DeleteRunningActivity()
        {
            dravivioActivity runningAct = RunningActivity;
            if (runningAct != null)
            {
                if (runningAct.State == alroVel.Activity.dravivioActivityState.NotFinished)
                    DeleteActivity(runningAct);
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            if (trainer.ResistanceControllerDevice != null)
            {
                trainer.ResistanceControllerDevice.ConnectionStatusChanged -= ResistanceControllerDevice_ConnectionStatusChanged;

                // The trainer is left in power control at HOTCALIBRATION_DEFAULT_RESUME_POWER
                // after the rider's session ends.
                trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.PowerControl);
                trainer.SetPower(HOTCALIBRATION_DEFAULT_RESUME_POWER);
            }

            if(resistanceDisconnectTimer != null)
            {
                resistanceDisconnectTimer.Dispose();
                resistanceDisconnectTimer = null;
            }

            UnregisterReader();
        }

        private void UnregisterReader()
        {
            reader.ValueChanged -= Reader_ValueChanged;
            reader.PedalController.OnAdvanceDataReceived -= PedalController_OnAdvanceDataReceived;
            reader.Dispose();

			//remote control
			dravivioDeviceMainManager dm = user.DeviceManager;
            // The device manager is checked for null before its remote controls are unsubscribed.
            if (dm != null)
            {
                foreach (dravivioDevice device in dm.Devices)
                {
                    dravivioIDeviceRemoteControl remControl = device.RemoteControl;
                    if (remControl != null)
                        remControl.onRemoteControlAction -= remControl_onRemoteControlAction;
                }
            }
		}

		/// <summary>
		/// Copies the reader's current values except speed, then appends the computed distance
		/// (Dest) and speed. ValueChanged is raised for those two, and the array is also kept in
		/// lastActivityValues.
		/// </summary>
		protected virtual dravivioAttributeValue[] RecordValues()
        {
            List<dravivioAttributeValue> attributeValues = new List<dravivioAttributeValue>();
            foreach (dravivioAttributeValue val in reader.CurrentValues)
            {
                if (val.Attribute != dravivioAttribute.Speed)
                    attributeValues.Add(val);
            }

            AddAttributeValueNotifyValueChanged(attributeValues, dravivioAttribute.Dest, _elapsedDistance);
            AddAttributeValueNotifyValueChanged(attributeValues, dravivioAttribute.Speed, _speed);
            lastActivityValues = attributeValues.ToArray();
            return lastActivityValues;
        }

        private void AddAttributeValueNotifyValueChanged(List<dravivioAttributeValue> values, dravivioAttribute attribute, double value)
        {
            dravivioAttributeValue val = new dravivioAttributeValue(attribute, value);
            values.Add(val);

            CallEvent(_ValueChanged, this, val);
        }

        protected virtual void WriteValuesToActivity(dravivioAttributeValue[] values)
        {
            // The pause is read and reset on every call, even when no activity is running, so each
            // pause is recorded at most once.
            double pauseDuration = GetAndResetPauseDuration();
            dravivioActivity runningAct = RunningActivity;
            if (runningAct == null)
                return;

            // The pause is placed at sample index valuesCount. It is recorded only when samples
            // already exist and it lasts longer than MIN_PAUSE_DURATION.
            if (valuesCount > 0 && pauseDuration > MIN_PAUSE_DURATION)
            {
                runningAct.Pauses.Add(new dravivioActivityPause()
                {
                    Start = valuesCount,
                    Duration = pauseDuration
                });
            }

            // One sample row is added per whole elapsed second, repeating the same values to catch
            // up. Example: valuesCount 10 and ElapsedAnyTime 12.7 add two rows, at indexes 10 and
            // 11.
            int valuesToAdd = (int)training.ElapsedAnyTime;
            while (valuesCount < valuesToAdd)
            {
                foreach (dravivioAttributeValue val in values)
                {
                    dravivioActivityTimeseries ts = null;

                    // A series for a new attribute is backfilled with NaN up to valuesCount so it
                    // stays aligned with the others.
                    if (!atributeValues.ContainsKey(val.Attribute))
                    {
                        ts = new dravivioActivityTimeseries(val.Attribute);
                        for (int i = 0; i < valuesCount; i++)
                            ts.AddValue(float.NaN);
                        atributeValues.Add(val.Attribute, ts);
                        runningAct.Timeseries.Add(ts);
                    }
                    else
                        ts = atributeValues[val.Attribute];

                    dravivioDeviceAttributeValue devValue = val as dravivioDeviceAttributeValue;
                    // Device values marked invalid are stored as NaN. Plain values, such as the
                    // computed distance and speed, are stored as they are.
                    if (devValue != null)
                    {
                        if (devValue.IsValid)
                            ts.AddValue((float)val.Value);
                        else
                            ts.AddValue(float.NaN);
                    }
                    else
                        ts.AddValue((float)val.Value);
                }
                valuesCount++;
            }

            runningAct.Statistic.Refresh(runningAct, false);
            if (currentLap != null)
                UpdateCurrentLap(false);

            // Backs up the main activity only when the training has started, the activity is past
            // its minimum duration and the trainer is not a mock. The backup runs when more than
            // 30 seconds have passed since the last save, or when the gap is negative, such as
            // after the clock is set back.
            if (mainActivity != null && training.IsStarted && !mainActivity.IsDurationBelowMin() && !trainer.IsMock)
            {
                TimeSpan nextBackupTimeSpan = DateTime.Now.Subtract(_lastSaveTime);
                if (nextBackupTimeSpan.TotalSeconds < 0 || nextBackupTimeSpan.TotalSeconds > BACKUP_INTERVAL_IN_SEC)
                {
                    mainActivity.Distance = (float)ElapsedDistance;
                    mainActivity.SaveWithoutSynchronization();
                    _lastSaveTime = DateTime.Now;
                }
            }
        }

        private void WriteAdvancedPedalDataToActivity(bool isLeft, dravivioPedalDataPacket packet)
        {
            if (RunningActivity == null || !training.HasAdvancedPedalDataAccess)
                return;

            if (!training.WarmUpActive && !training.CoolDownActive && !training.IsStarted)
                return;

            double time = training.ElapsedAnyTime;
            dravivioBlePedalDataPacket blePacket = packet.BlePacket;
            // Stamps the packet with the training's elapsed time in milliseconds. Example: 12.345
            // s becomes 12345.
            blePacket.SetElapsedTime((uint)(time * 1000.0));

            //handle existing data
            if(blePacket.ElapsedTimeValid)
                RunningActivity.PedalData.Add(isLeft, blePacket);
        }

        protected virtual void TrainingChanged()
        {
            // During hot calibration, warm-up does not set the trainer's power.
            if (training.WarmUpActive && !training.HotCalibrationInProgress)
            {
                trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.PowerControl);
                trainer.SetPower(training.WarmUpResistance);
            }

            if (training.CoolDownActive)
            {
                trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.PowerControl);
                trainer.SetPower(training.CoolDownResistance);
            }

            if (training.CoolDownActive || training.WarmUpActive)
            {
                if (!training.HotCalibrationInProgress)
                {
                    //soucasny cas
                    double newElapsedTime = RunningActivity.TimeseriesDuration().TotalSeconds;

                    dravivioDeviceAttributeValue powerValue = reader.GetCurrentValueByAttribute(dravivioAttribute.Power);
                    if (powerValue != null && powerValue.IsValid)
                    {
                        double watValue = powerValue.Value;
                        double speedOfTypicalRider = GetSpeedFromWat(watValue);

                        _elapsedDistance += (newElapsedTime - _lastElapsedTime) * speedOfTypicalRider;
                    }

                    RunningActivity.Distance = (float)_elapsedDistance;

                    _lastElapsedTime = newElapsedTime;
                }
            }
            
            //nastavovani rychlosti zobrazene na traineru
            if (trainer.ResistanceControllerDevice != null && trainer.ResistanceControllerDevice.SupportCommandType(dravivioDeviceCommandType.SetDislaySpeed))
            {
                // The displayed speed is the Speed field, which only UpdateSpeedAndDistance
                // changes.
                dravivioDeviceCommand<float> command = new dravivioDeviceCommand<float>(dravivioDeviceCommandType.SetDislaySpeed, (float)Speed);
                command.StartOnDevice(trainer.ResistanceControllerDevice);
            }
        }

        protected override void training_TrainingTimeChanged(dravivioTraining training)
        {
            // The target sample count is taken before TrainingChanged runs, so the comparison
            // below uses the time at the start of this tick.
            int valuesToAdd = (int)training.ElapsedAnyTime;

            TrainingChanged();

            //nastaveni trorzi v textu na traineru
            SetUpDeviceResistanceText();

            //check pedaling
            double powerValue = 0;
            dravivioDeviceAttributeValue powerValueDev = reader.GetCurrentValueByAttribute(dravivioAttribute.Power);
            if (powerValueDev != null && powerValueDev.IsValid)
            {
                powerValue = powerValueDev.Value;
            }
            PedalingCheck(powerValue);
            // Nothing is recorded when the samples already cover every whole elapsed second, for
            // example on several ticks within the same second.
            if (valuesCount >= valuesToAdd)
                return;

            dravivioAttributeValue[] values = RecordValues();
            WriteValuesToActivity(values);
        }

        public dravivioUserZone GetCurrentZone(dravivioAttributeValue attrValue)
        {
            dravivioUserZonesSettings userZonesSet = null;
            // Only power and heart rate have zone sets. Any other attribute leaves the set null,
            // and no zone is returned.
            switch(attrValue.Attribute)
            {
                case dravivioAttribute.Power:
                    userZonesSet = user.GetPowerZones();
                    break;

                case dravivioAttribute.HeartRate:
                    userZonesSet = user.GetHeartRateZones();
                    break;
            }
            return GetCurrentZone(attrValue.GetValidValue(), userZonesSet);
        }

        private dravivioUserZone GetCurrentZone(double value, dravivioUserZonesSettings zoneSet)
        {
            if (zoneSet == null || zoneSet.Zones.Count <= 0)
                return null;

            if (!dravivioAttributeValue.IsValidValue(value))
                return null;

            // Returns the first zone whose threshold is above the value, or the last zone if none
            // is. Example: thresholds 150, 200 and 250 with value 180 give the second zone; value
            // 300 gives the last.
            for (int i = 0; i < zoneSet.Zones.Count; i++)
            {
                if (zoneSet.Zones[i].ThresholdValue > value)
                {
                    return zoneSet.Zones[i];
                }
            }

            return zoneSet.Zones[zoneSet.Zones.Count - 1];
        }

        private void StartTraining()
        {
            // Resets the state shared by sampling and distance tracking at the start of every
            // phase.
            atributeValues.Clear();
            _lastElapsedTime = 0;
            _elapsedDistance = 0;

            valuesCount = 0;

            DeviceController?.StartTraining();
        }

        private bool FinishOrDeleteActivity(dravivioActivity activity)
        {
            activity.ComputeDurationPrecise();
            activity.Statistic.Refresh(activity, true);

            dravivioAttributeStatistic powerStat;
            bool hasPowerStat = activity.Statistic.AttributesStatistics.TryGetStatisticForAttribute(dravivioAttribute.Power, out powerStat);

            // The activity is deleted if it is too short, comes from a mock trainer, has no power
            // statistic or has a maximum power under 10.
            if (activity.IsDurationBelowMin() || trainer.IsMock || !hasPowerStat || powerStat.Max < 10)
            {
                DeleteActivity(activity);
                return false;
            }

            // A cancelled training keeps the activity only as a local save; otherwise it is
            // imported.
            if (training.IsCancelled)
                activity.Save();
            else
                ImportActivity(activity);

            return true;
        }

        private void DeleteActivity(dravivioActivity activity)
        {
            activity.State = dravivioActivityState.Finished;
            if (activityManager != null)
                activityManager.DeleteActivityLocal(activity);
        }

        private void ImportActivity(dravivioActivity activity)
        {
            activityManager.ImportActivity(activity);
        }

        private void PedalController_OnAdvanceDataReceived(dravivioDevice device, bool isLeft, dravivioPedalDataPacket packet)
        {
            WriteAdvancedPedalDataToActivity(isLeft, packet);
            CallEvent(_OnAdvanceDataReceived, device, isLeft, packet);
        }

        private double GetAndResetPauseDuration()
        {
            // MinValue means no pause is pending, so the duration is 0.
            if (pauseStartTime <= DateTime.MinValue)
                return 0;

            // The pause length is wall-clock seconds from the pause until this write.
            double pauseDuration = (DateTime.Now - pauseStartTime).TotalSeconds;
            pauseStartTime = DateTime.MinValue;

            return pauseDuration;
        }
    }
}
