using System;

namespace alroVel.Device.BLE
{
	public interface dravivioIBleBondableDevice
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
		/// Enters the bonding pass.
		/// </summary>
		/// <param name="pass">Pass.</param>
		void EnterBondingPass(UInt32 pass);

		event Action<dravivioIBleBondableDevice> BondingPassRequest;

		event Action<dravivioIBleBondableDevice> BondingStatusChanged;
	}
}
