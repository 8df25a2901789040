/*
 * Binds an SRM trainer controller and relays its remote-control actions through this device's own
 * event, with this device as the sender. It uses a fixed name when no represented trainer info is
 * set.
 */
using alroVel.Device.BLE;

namespace alroVel.Device.BlueGiga.DeviceType
{
	public class dravivioDeviceBlueGigaSrmTrainer : dravivioDeviceBlueGiga, dravivioIDeviceRemoteControl
	{
		protected dravivioWeakEvent<RemoteControlAction> _onRemoteControlAction;
		public event RemoteControlAction onRemoteControlAction
		{
			add { _onRemoteControlAction += value; }
			remove { _onRemoteControlAction -= value; }
		}

		public dravivioDeviceBlueGigaSrmTrainer()
			: base()
		{
		}
		public dravivioDeviceBlueGigaSrmTrainer(dravivioDeviceInfoBlueGiga info)
			: base(info)
		{
		}

		protected override void SetupController()
		{
			// The event link is made here, so actions reach subscribers only after SetupController
			// has run.
			_controller = new dravivioDeviceBLESrmTrainer(WriteData, FinishCommandWithResult, this, RecordValue);
			((dravivioDeviceBLESrmTrainer)_controller).onRemoteControlAction += dravivioDeviceBlueGigaSrmTrainer_onRemoteControlAction;
		}

		void dravivioDeviceBlueGigaSrmTrainer_onRemoteControlAction(dravivioIDeviceRemoteControl remControl, RemoteControlActionType action)
		{
			CallEvent(_onRemoteControlAction, this, action);
		}
		public override string ToString ()
		{
			if (devInfo.RepresentedTrainerInfo == null)
			{
				return "BLE SRM Trainer";
			}
			return base.ToString ();
		}
	}
}
