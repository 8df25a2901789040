/*
 * Mirrors the manager's device collection. Devices added to or removed from it are copied here
 * through event handlers, and each added device first receives the manager's settings. Direct Add
 * and Insert skip items without a DeviceID, repeated IDs and items already present. Once the
 * manager is initialized, a direct Add or Insert of a new device, or any direct Remove, throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace alroVel.Device
{
	public class dravivioDeviceCollection : dravivioCollectionNotificator<dravivioDevice>
	{
		private dravivioDeviceManager manager;
		private dravivioCollectionNotificator<dravivioDevice> managerCollection;

		public dravivioDeviceCollection(dravivioDeviceManager manager, dravivioCollectionNotificator<dravivioDevice> managerCollection)
		{
			this.managerCollection = managerCollection;
			this.manager = manager;
			managerCollection.ItemAdded += managerCollection_ItemAdded;
			managerCollection.ItemRemoved += managerCollection_ItemRemoved;
		}

		void managerCollection_ItemRemoved(object sender, EventArgs e)
		{
			// Calls base.Remove, not the override, so mirrored removals still work after the
			// manager is initialized.
			base.Remove((sender as dravivioDevice));
		}

		void managerCollection_ItemAdded(object sender, EventArgs e)
		{
			if (this.Contains((sender as dravivioDevice)))
				return;

			(sender as dravivioDevice).Settings = manager.Settings;
			// Uses base.Add so mirrored additions skip the override's ID and lock checks.
			base.Add((sender as dravivioDevice));
		}

		public override void Add(dravivioDevice item)
		{
			if (item.DeviceInfo == null || item.DeviceInfo.DeviceID == null)
				return;

			// An item whose DeviceID matches one already held is ignored silently rather than
			// added twice.
			if (this.Count((obj) => obj.DeviceInfo.DeviceID == item.DeviceInfo.DeviceID) > 0)
				return;

			if (Contains(item))
				return;

			if (manager.Initialized)
				throw new InvalidOperationException("Devices manager is locked for manuall adding of devices !!!");

			base.Add(item);
		}

		public override void Insert(int index, dravivioDevice item)
		{
			if (Contains(item))
				return;

			if (item.DeviceInfo == null || item.DeviceInfo.DeviceID == null)
				return;

			if (this.Count((obj) => obj.DeviceInfo.DeviceID == item.DeviceInfo.DeviceID) > 0)
				return;

			if (manager.Initialized)
				throw new InvalidOperationException("Devices manager is locekd for manuall adding of devices !!!");

			base.Insert(index, item);
		}

		public override bool Remove(dravivioDevice item)
		{
			if (manager.Initialized)
				throw new InvalidOperationException("Devices manager is locekd for manuall removing of devices !!!");

			return base.Remove(item);
		}
	}
}
