namespace GarvoVo.DaVinci
{
	/// <summary>
	/// An enumeration of possible levels of output.
	/// </summary>
	public enum OutputLevel
	{
		/// <summary>
		/// No output should be displayed.
		/// </summary>
		None = 0,

		/// <summary>
		/// A minimal amount of output should be displayed.
		/// </summary>
		Minimal = 1,

		/// <summary>
		/// A standard amount of output should be displayed.
		/// </summary>
		Standard = 2,

		/// <summary>
		/// A lot of output should be displayed.
		/// </summary>
		Verbose = 3,

		/// <summary>
		/// Internal debug output should be displayed. Users will not typically use this mode.
		/// </summary>
		Debug = 4
	}
}
