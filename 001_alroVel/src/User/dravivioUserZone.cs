namespace alroVel.User
{
	/// <summary>
	/// One zone: its upper threshold (W or bpm) and its colour. The colour is kept as RGB bytes;
	/// the WPF Color is an extension property (dravivioUserZoneExtensions), so that the class and
	/// its serialization need no WPF.
	/// </summary>
	public class dravivioUserZone
	{
		public int Id { get; set; }
		public double ThresholdValue { get; set; }
		public byte R { get; set; }
		public byte G { get; set; }
		public byte B { get; set; }
	}

	public static class dravivioUserZoneExtensions
	{
		extension( dravivioUserZone zone )
		{
			public System.Windows.Media.Color Color
			{
				get { return System.Windows.Media.Color.FromRgb( zone.R, zone.G, zone.B ); }
			}
		}
	}
}
