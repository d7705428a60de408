namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Identifies a means of combining 2 values in a band. Used in the creation of calculated channels.
	/// </summary>
	public enum CalculatedChannelCombinationMethod
	{
		/// <summary>
		/// Combine two channels using a ratio calculated from the original values
		/// (which will be combined using the grey channel's combine method in the greyscale space).
		/// </summary>
		Ratio = 0,

		/// <summary>
		/// Combine two channels using a difference calculated from the original values
		/// (which will be combined using the grey channel's combine method in the greyscale space).
		/// </summary>
		Difference = 1,

		/// <summary>
		/// Combine two channels using a normalized difference calculated from the original values
		/// (which will be combined using the grey channel's combine method in the greyscale space).
		/// </summary>
		NormalizedDifference = 2
	}
}
