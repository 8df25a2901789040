/*
 * Firmware record whose fields keep declaration order in memory, matching a sequential block for
 * marshalling.
 */
using System;
using alroVel.Device.BLE.BrinedexUpdateFW.FWService;
using System.Runtime.InteropServices;

namespace alroVel.Device.BLE.BrinedexUpdateFW.FWService
{
	[StructLayout(LayoutKind.Sequential)]
	public struct firmwareInfo
	{
		public Int32 device;
		public double version;
		public Int32 type;
		public Int32 visibility;
	}
}
