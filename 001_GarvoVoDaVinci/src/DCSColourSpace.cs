namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Options for colour space for colours in a colour set in a new XML dynamic colour specification as part of DaVinci Pseudocolour Composer
	/// </summary>
	public enum DCSColourSpace
	{
		/// <summary>
		/// RGB colour
		/// </summary>
		RGB = 0,

		/// <summary>
		/// YUV colour
		/// </summary>
		YUV = 1,

		/// <summary>
		/// HSY colour
		/// </summary>
		HSY = 2,
		
		/// <summary>
		/// HSV colour
		/// </summary>
		HSV = 3,

		/// <summary>
		/// HSL colour
		/// </summary>
		HSL = 4,

		/// <summary>
		/// IHSL colour
		/// </summary>
		IHSL = 5
	}
}
