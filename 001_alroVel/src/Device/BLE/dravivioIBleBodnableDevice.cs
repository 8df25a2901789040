using System;

namespace alroVel.Device.BLE
{
	public interface dravivioIBleBodnableDevice
	{
		/// <summary>
		/// Is the device bonded
		/// </summary>
		/// <value><c>true</c> if is bonded; otherwise, <c>false</c>.</value>
		Boolean IsBonded { get; }

		/// <summary>
		/// Starts the bonding.
		/// </summary>
		void StartBonding();

		/// <summary>
		/// Enters the bodning pass.
		/// </summary>
		/// <param name="pass">Pass.</param>
		void EnterBodningPass(UInt32 pass);

		event Action<dravivioIBleBodnableDevice> BodningPassRequest;

		event Action<dravivioIBleBodnableDevice> BodningStatusChanged;
	}
}
