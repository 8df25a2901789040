/*
 * Relays remote-control actions from a dravivioDeviceBLERemoteControl controller to this device's
 * own event. It raises them again with this device as the sender, so subscribers see the device
 * rather than the controller.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.BlueGiga.DeviceType
{
	public class dravivioDeviceBlueGigaRemoteControl : dravivioDeviceBlueGiga, dravivioIDeviceRemoteControl
	{
		/// <summary>
		/// Subscriptions go through dravivioWeakEvent; the public event only adds and removes
		/// handlers here.
		/// </summary>
		protected dravivioWeakEvent<RemoteControlAction> _onRemoteControlAction;
		public event RemoteControlAction onRemoteControlAction
		{
			add { _onRemoteControlAction += value; }
			remove { _onRemoteControlAction -= value; }
		}

		protected override void SetupController()
		{
			// The handler is attached right after the controller is created, so the controller's
			// actions reach subscribers of this device.
			_controller = new dravivioDeviceBLERemoteControl(WriteData, FinishCommandWithResult, this, RecordValue);
			((dravivioDeviceBLERemoteControl)_controller).onRemoteControlAction += dravivioDeviceWinBleRemoteControl_onRemoteControlAction;
		}

		void dravivioDeviceWinBleRemoteControl_onRemoteControlAction(dravivioIDeviceRemoteControl remControl, RemoteControlActionType action)
		{
			CallEvent(_onRemoteControlAction, this, action);
		}


		public dravivioDeviceBlueGigaRemoteControl() : base()
		{
		}

		public dravivioDeviceBlueGigaRemoteControl(dravivioDeviceInfoBlueGiga bleInfo) : base(bleInfo)
		{
		}

		/// <summary>
		/// Unlike the trainer types, this always returns the fixed name.
		/// </summary>
		public override string ToString ()
		{
			return "BLE RemoteControl";
		}
	}
}
