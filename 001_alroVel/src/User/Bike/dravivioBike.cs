namespace alroVel.User.Bike
{
	/// <summary>
	/// The user's bike, kept with the user.
	/// </summary>
	public class dravivioBike
	{
		/// <summary>
		/// kg.
		/// </summary>
		public float Weight { get; set; } = 10;

		public dravivioBikeGears Gears { get; set; } = new dravivioBikeGears();

		internal dravivioUser Owner { get; set; }

		/// <summary>
		/// Stores the bike with its user and hands its weight to the trainers.
		/// </summary>
		public void Save()
		{
			Owner.UpdateDeviceEnvironment();
			Owner.Save();
		}
	}

	/// <summary>
	/// The gears of a bike on a trainer that simulates gearing.
	/// </summary>
	public class dravivioBikeGears
	{
		public int Count { get; set; }
		public int SelectedGearIndex { get; set; }
	}
}
