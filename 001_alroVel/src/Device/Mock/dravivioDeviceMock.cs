using System;
using alroVel.Device.Command;
using alroVel.Device.Settings;
using alroVel.Route;
using alroVel.Threading;

namespace alroVel.Device.Mock
{
    /// <summary>
    /// The program's simulated trainer, so rides run without hardware. Holding a target power it
    /// yields that power; simulating a slope it yields the rider's power (the info's Power). Speed
    /// follows from power, slope and the weights of rider and bike; cadence is steady while
    /// pedalling. The values are recorded once a second and after each command.
    /// </summary>
    public class dravivioDeviceMock : dravivioDevice, IDisposable
    {
        private const int DEFAULT_RIDER_POWER = 150;
        private const double CADENCE = 85;
        private int targetPower = 100;
        private float slope;
        private bool slopeMode;
        private readonly OneTickTimer timer;
        /// <summary>
        /// The timer's second and a command each store power and speed together.
        /// </summary>
        private readonly object simulation = new object();

        public dravivioDeviceMock(dravivioDeviceMockInfo info)
        {
            DeviceInfo = info;
            supportedCommands = new[] { dravivioDeviceCommandType.SetPower, dravivioDeviceCommandType.SetSlope,
                dravivioDeviceCommandType.GetResistanceControlType, dravivioDeviceCommandType.SetResistanceControlType };
            SetConnectionStatus(dravivioDeviceConnectionStatus.Connected);
            timer = new OneTickTimer(state => Simulate(), 1000);
            timer.Start(0);
        }

        public override bool StartCommand(dravivioDeviceCommand cmd)
        {
            switch (cmd.CommandType)
            {
                case dravivioDeviceCommandType.SetPower: targetPower = (int)cmd.Parameter; break;
                case dravivioDeviceCommandType.SetSlope: slope = (float)cmd.Parameter; break;
                case dravivioDeviceCommandType.SetResistanceControlType: slopeMode = (dravivioDeviceTrainerControlMode)cmd.Parameter == dravivioDeviceTrainerControlMode.SlopeControl; break;
                case dravivioDeviceCommandType.GetResistanceControlType:
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<dravivioDeviceTrainerControlMode>(true, slopeMode ? dravivioDeviceTrainerControlMode.SlopeControl : dravivioDeviceTrainerControlMode.PowerControl));
                    return true;
                default: return base.StartCommand(cmd);
            }
            FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(true));
            Simulate();
            return true;
        }

        /// <summary>
        /// The values are told of after the lock: a handler that waits for the ride, while the
        /// ride's second sends a command, would otherwise wait for ever. A value told of late is no
        /// longer the current one, which the readers take.
        /// </summary>
        private void Simulate()
        {
            dravivioDeviceAttributeValue[] simulated;
            lock (simulation)
            {
                int riderPower = ((dravivioDeviceMockInfo)DeviceInfo).Power;
                double power = slopeMode ? (riderPower >= 0 ? riderPower : DEFAULT_RIDER_POWER) : targetPower;
                simulated = new[] { StoreValue(dravivioAttribute.Power, power), StoreValue(dravivioAttribute.Speed, Speed(power, slopeMode ? slope : 0)),
                    StoreValue(dravivioAttribute.Cadence, power > 0 ? CADENCE : 0) };
            }
            foreach (dravivioDeviceAttributeValue value in simulated)
                RaiseNewValue(value);
        }

        /// <summary>
        /// The speed in m/s of rider and bike at the power on the slope (%).
        /// </summary>
        private double Speed(double power, double slopePercent)
        {
            dravivioDeviceUserDefinedEnvironment environment = Settings as dravivioDeviceUserDefinedEnvironment;
            double mass = environment != null ? environment.User.Weight + environment.Bike.Weight : 85;
            return dravivioRouteMath.GetSpeedFromWat(power, mass, slopePercent);
        }

        public void Dispose()
        {
            timer.Dispose();
        }
    }
}
