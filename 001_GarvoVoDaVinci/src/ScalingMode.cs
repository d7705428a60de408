namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Modes used for image scaling. 
	/// </summary>
	public enum ScalingMode
	{
		/// <summary>
		/// The image will not be scaled.
		/// </summary>
		None = 0,

		/// <summary>
		/// Scale the image in order to make the longest edge a specified length.
		/// </summary>
		LongestEdgeAbsolute = 1,

		/// <summary>
		/// Scale the image as a percentage of its original size.
		/// </summary>
		Percentage = 2
	}
}
