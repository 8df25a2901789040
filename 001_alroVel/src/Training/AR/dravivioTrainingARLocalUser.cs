using System;
using System.IO;
using System.Reflection;
using alroVel.Activity;
using alroVel.Device;
using alroVel.Device.Command;
using alroVel.Device.ValueReader;
using alroVel.IO;
using alroVel.User;
using log4net;
using Newtonsoft.Json.Linq;

namespace alroVel.Training.AR
{
    /// <summary>
    /// The local rider of a ride in the AR viewer. The viewer rides the route: it asks for the
    /// slope and power, which the program sets on the trainer, and the gear, which it keeps on the
    /// rider's bike; it gets the rider's values from
    /// ValueChanged, and records the warm-up, the main part and the cool-down into the files named
    /// here. At the end the program reads the files and keeps the rides, unless they were ridden on
    /// the simulated trainer.
    /// </summary>
    public class dravivioTrainingARLocalUser
    {
        public delegate void ARValueChanged(dravivioTrainingARLocalUser user, dravivioDeviceAttributeValue value);

        private const int DEFAULT_POWER = 100;
        private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

        private readonly dravivioActivityManager activityManager;
        private readonly dravivioDeviceTrainer trainer;
        private dravivioDeviceIndoorValuesReader reader;

        public dravivioTrainingARLocalUser(dravivioUser user, dravivioActivityManager activityManager)
        {
            User = user;
            this.activityManager = activityManager;
            trainer = user.DeviceManager.Trainer;
            DirectoryInfo dir = user.DataDir.CreateSubdirectory("AR");
            WarmUpActivityFile = dir.CreateFileName("WarmUp.json");
            MainActivityFile = dir.CreateFileName("Main.json");
            CoolDownActivityFile = dir.CreateFileName("CoolDown.json");
        }

        /// <summary>
        /// The rider's values as the devices measure them.
        /// </summary>
        public event ARValueChanged ValueChanged;

        public dravivioUser User { get; private set; }

        /// <summary>
        /// The main part the viewer recorded; null until Stop has read it.
        /// </summary>
        public dravivioActivity MainActivity { get; private set; }

        public string WarmUpActivityFile { get; private set; }
        public string MainActivityFile { get; private set; }
        public string CoolDownActivityFile { get; private set; }

        /// <summary>
        /// Removes the files of an earlier ride.
        /// </summary>
        public void Init()
        {
            File.Delete(WarmUpActivityFile);
            File.Delete(MainActivityFile);
            File.Delete(CoolDownActivityFile);
        }

        /// <summary>
        /// The trainer simulates the slopes, and the rider's values go to ValueChanged.
        /// </summary>
        public void Start()
        {
            reader = new dravivioDeviceIndoorValuesReader(User.DeviceManager, trainer);
            reader.ValueChanged += Reader_ValueChanged;
            trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.SlopeControl);
        }

        /// <summary>
        /// %.
        /// </summary>
        public void SetSlope(float slope)
        {
            trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.SlopeControl);
            trainer.SetSlope(slope);
        }

        /// <summary>
        /// W the trainer holds.
        /// </summary>
        public void SetPower(int power)
        {
            trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.PowerControl);
            trainer.SetPower(power);
        }

        public void SetBikeGear(int gear)
        {
            User.Bike.Gears.SelectedGearIndex = gear;
        }

        /// <summary>
        /// Stops handing the values on and sets the trainer back to its default power, then reads
        /// the files the viewer has written; called again when the viewer has exited, for the files
        /// it wrote at its end.
        /// </summary>
        public void Stop()
        {
            if (reader != null)
            {
                reader.ValueChanged -= Reader_ValueChanged;
                reader.Dispose();
                reader = null;
                trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.PowerControl);
                trainer.SetPower(DEFAULT_POWER);
            }

            ReadActivity(WarmUpActivityFile);
            MainActivity = ReadActivity(MainActivityFile) ?? MainActivity;
            ReadActivity(CoolDownActivityFile);
        }

        /// <summary>
        /// The ride in the file, which is removed; null when there is none.
        /// </summary>
        private dravivioActivity ReadActivity(string file)
        {
            if (!File.Exists(file))
                return null;
            dravivioActivity activity = null;
            try
            {
                activity = dravivioActivityFactory.ParseActivityFromAR(JObject.Parse(File.ReadAllText(file)), User);
                if (!trainer.IsMock)
                    activityManager.ImportActivity(activity);
            }
            catch (Exception e)
            {
                log.Error($"Cannot read the AR ride {file}.", e);
            }
            File.Delete(file);
            return activity;
        }

        private void Reader_ValueChanged(dravivioAttributeValue value)
        {
            ValueChanged?.Invoke(this, (dravivioDeviceAttributeValue)value);
        }
    }
}
