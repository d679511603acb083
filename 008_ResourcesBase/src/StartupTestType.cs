namespace ResourcesBase
{
	/// <summary>
	/// This enumeration allows valroNia to measure different aspects of its 
	/// performance in memory and time terms.
	/// </summary>
	public enum StartupTestType
	{
		/// <summary>
		/// No performance measuring.
		/// </summary>
		None = 0,

		/// <summary>
		/// Timed performance. The amount of time to perform various actions
		/// is measured and logged.
		/// </summary>
		Timed = 1,

		/// <summary>
		/// Working Set. The amount of memory this process is using is measured,
		/// to see if valroNia is using too much memory upon startup.
		/// </summary>
		WorkingSet = 2,
	}
}
