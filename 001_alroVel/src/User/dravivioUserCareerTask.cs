namespace alroVel.User
{
	/// <summary>
	/// A task of the user's career, with the user's progress as the backend computes it.
	/// </summary>
	public class dravivioUserCareerTask
	{
		public dravivioUserCareerTaskType Type { get; set; }

		/// <summary>
		/// The target, in the type's terms.
		/// </summary>
		public int Value { get; set; }

		/// <summary>
		/// How far the user has come toward Value.
		/// </summary>
		public int UserValue { get; set; }

		/// <summary>
		/// Done bit by bit: the progress is shown.
		/// </summary>
		public bool IsMultiTask { get; set; }

		public bool IsFinished { get; set; }

		/// <summary>
		/// May hold "@@value" where the target goes.
		/// </summary>
		public string Description { get; set; }
	}
}
