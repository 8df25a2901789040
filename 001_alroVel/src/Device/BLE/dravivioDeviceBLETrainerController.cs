using System;
using System.Collections.Generic;
using alroVel.Device.Command;

namespace alroVel.Device.BLE
{
    /// <summary>
    /// Base of the trainer drivers that hold a target power or simulate a slope: the commands set
    /// the target, and SendData writes it on incoming data, at once after a change and then once
    /// a second.
    /// </summary>
    public abstract class dravivioDeviceBLETrainerController : dravivioDeviceBLEController
    {
        /// <summary>
        /// Used until a SetPower command arrives.
        /// </summary>
        protected int targetPower = 100;
        /// <summary>Percent.</summary>
        protected float targetSlope;
        protected bool slopeMode;
        private DateTime lastSend = DateTime.MinValue;

        protected dravivioDeviceBLETrainerController(writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recordMethod, settingsChangeDelagate settingChange = null)
            : base(writeMethod, commandMethod, controlledDevice, recordMethod, settingChange)
        {
        }

        public override dravivioDeviceCommandType[] GetSupportedCommands()
        {
            List<dravivioDeviceCommandType> res = new List<dravivioDeviceCommandType>(base.GetSupportedCommands());
            res.AddRange(new[] { dravivioDeviceCommandType.SetPower, dravivioDeviceCommandType.SetSlope, dravivioDeviceCommandType.GetResistanceControlType, dravivioDeviceCommandType.SetResistanceControlType });
            return res.ToArray();
        }

        public override bool StartCommand(dravivioDeviceCommand cmd)
        {
            // Unsupported commands are refused before any state changes.
            if (!base.StartCommand(cmd))
                return false;
            switch (cmd.CommandType)
            {
                case dravivioDeviceCommandType.SetPower:
                    // The parameter must be a boxed int here and a boxed float for SetSlope;
                    // unboxing any other type throws.
                    targetPower = (int)cmd.Parameter;
                    break;
                case dravivioDeviceCommandType.SetSlope:
                    targetSlope = (float)cmd.Parameter;
                    break;
                case dravivioDeviceCommandType.SetResistanceControlType:
                    slopeMode = (dravivioDeviceTrainerControlMode)cmd.Parameter == dravivioDeviceTrainerControlMode.SlopeControl;
                    break;
                // Only reports the mode; the send timer stays as it is.
                case dravivioDeviceCommandType.GetResistanceControlType:
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<dravivioDeviceTrainerControlMode>(true, slopeMode ? dravivioDeviceTrainerControlMode.SlopeControl : dravivioDeviceTrainerControlMode.PowerControl));
                    return true;
                // Commands added by a derived driver return true here, and that driver finishes
                // them.
                default:
                    return true;
            }
            // Makes the next incoming data send the new target at once.
            lastSend = DateTime.MinValue;
            FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(true));
            return true;
        }

        public override void ReceiveData(Guid characteristic, byte[] data)
        {
            base.ReceiveData(characteristic, data);
            // A target is written only when data arrives, and at most once a second.
            if (DateTime.Now - lastSend < TimeSpan.FromSeconds(1))
                return;
            lastSend = DateTime.Now;
            SendData();
        }

        /// <summary>
        /// Writes the target of the current mode to the trainer.
        /// </summary>
        protected abstract void SendData();
    }
}
