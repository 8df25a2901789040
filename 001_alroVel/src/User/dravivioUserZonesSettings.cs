using System.Collections.Generic;

namespace alroVel.User
{
	/// <summary>
	/// The user's power or heart-rate zones, in rising order.
	/// </summary>
	public class dravivioUserZonesSettings
	{
		public enum dravivioUserZonesSettingsType
		{
			Power,
			HeartRate
		}

		public dravivioUserZonesSettingsType Type { get; set; }

		public IList<dravivioUserZone> Zones { get; set; } = new List<dravivioUserZone>();

		/// <summary>
		/// Index of the first zone whose threshold is above the value, else of the last zone.
		/// </summary>
		public int GetZoneIndex( double value )
		{
			for ( int i = 0; i < Zones.Count - 1; i++ )
			{
				if ( Zones[ i ].ThresholdValue > value )
					return i;
			}
			return Zones.Count - 1;
		}
	}
}
