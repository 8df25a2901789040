/*
 * Pairs a catalog trainer type with the device that sets its resistance, and sends that device
 * resistance-mode, power and slope commands. Each setter builds a command and passes it to Send.
 * Send starts the command only when the device lists its type; otherwise the command is dropped
 * and gets no Result.
 */
using System;
using alroVel.Device.Command;
using alroVel.Device.Mock;
using alroVel.Device.Trainer;

namespace alroVel.Device
{
    /// <summary>
    /// The user's trainer: its catalog type and the device that sets its resistance.
    /// </summary>
    public class dravivioDeviceTrainer
    {
        public dravivioDeviceTrainer(dravivioTrainerType trainerType, dravivioDevice resistanceControllerDevice)
        {
            TrainerType = trainerType;
            ResistanceControllerDevice = resistanceControllerDevice;
        }

        public dravivioTrainerType TrainerType { get; private set; }

        public dravivioDevice ResistanceControllerDevice { get; set; }

        /// <summary>
        /// True for the program's simulated trainer; its rides are not saved.
        /// </summary>
        public bool IsMock
        {
            get { return ResistanceControllerDevice is dravivioDeviceMock; }
        }

        public bool SupportGearing
        {
            get { return Supports(dravivioDeviceCommandType.SupportGearing); }
        }

        public void SetSelectedResistanceMode(dravivioDeviceTrainerControlMode mode)
        {
            Send(new dravivioDeviceCommand<dravivioDeviceTrainerControlMode>(dravivioDeviceCommandType.SetResistanceControlType, mode));
        }

        /// <summary>
        /// Target power in W.
        /// </summary>
        public void SetPower(double watts)
        {
            // The command parameter is an int, so watts are rounded, with midpoints going to the
            // even number: 250.5 becomes 250 and 251.5 becomes 252.
            Send(new dravivioDeviceCommand<int>(dravivioDeviceCommandType.SetPower, (int)Math.Round(watts)));
        }

        /// <summary>
        /// Slope in percent.
        /// </summary>
        public void SetSlope(float slope)
        {
            Send(new dravivioDeviceCommand<float>(dravivioDeviceCommandType.SetSlope, slope));
        }

        private bool Supports(dravivioDeviceCommandType type)
        {
            // With no controller device, no command type counts as supported, so every setter does
            // nothing.
            return ResistanceControllerDevice != null && ResistanceControllerDevice.SupportCommandType(type);
        }

        private void Send(dravivioDeviceCommand cmd)
        {
            // StartCommand is reached only for the types the device lists, and its true or false
            // return is not used.
            if (Supports(cmd.CommandType))
                cmd.StartOnDevice(ResistanceControllerDevice);
        }
    }
}
