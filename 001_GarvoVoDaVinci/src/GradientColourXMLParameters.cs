namespace GarvoVo.DaVinci
{
	/// <summary>
	/// A position and the attributes of DaVinci Colour Set special colours and their channel offsets.
	/// </summary>
	public struct GradientColourXMLParameters
	{
		/// <summary>
		/// The position of the colour relative to the others, from 0 to 65535.
		/// </summary>
		public int Position;
		
		/// <summary>
		/// The colour parameters to be used for the colour in this position, including channel offsets.
		/// </summary>
		public ColourXMLParameters ColourParameters;
	}
}
