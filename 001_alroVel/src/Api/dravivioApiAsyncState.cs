namespace alroVel.Api
{
	/// <summary>
	/// State of a job the server runs in the background (/async/state), parsed from its name.
	/// </summary>
	public enum dravivioApiAsyncState
	{
		Unknown,
		Running,
		Finished,
		Failed
	}
}
