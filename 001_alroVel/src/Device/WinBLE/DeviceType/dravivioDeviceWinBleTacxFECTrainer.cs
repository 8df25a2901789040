/*
 * Windows BLE device driving a dravivioDeviceBLETacxFEC controller. Besides the usual write,
 * command-finish and value callbacks, the controller receives OnCommandsSettingsChange so it can
 * replace supportedCommands. After construction, the controller's IgnoreConfirmation is set to
 * true. ToString falls back to a fixed label when no represented trainer info exists.
 */
using alroVel.Device.BLE;
using alroVel.Device.Command;

namespace alroVel.Device.WinBLE.DeviceType
{
    public class dravivioDeviceWinBleTacxFECTrainer:dravivioDeviceWinBle
    {
        public dravivioDeviceWinBleTacxFECTrainer()
        {
        }
        public dravivioDeviceWinBleTacxFECTrainer(dravivioDeviceWinBleInfo info)
            : base(info)
        { }

        /// <summary>
        /// Stores the array reference as given, so later changes to that array by the controller
        /// show up in supportedCommands.
        /// </summary>
        private void OnCommandsSettingsChange(dravivioDeviceCommandType[] newCommandsList)
        {
            this.supportedCommands = newCommandsList;
        }

        protected override void SetupController()
        {
            _controller = new dravivioDeviceBLETacxFEC(WriteData,
                FinishCommandWithResult,
                this,
                RecordValue,
                OnCommandsSettingsChange);

            ((dravivioDeviceBLETacxFEC)_controller).IgnoreConfirmation = true;
        }
        public override string ToString()
        {
            if (devInfo.RepresentedTrainerInfo != null)
                return base.ToString();
            else
                return "BLE Tacx Trainer over FE-C";
        }
    }
}
