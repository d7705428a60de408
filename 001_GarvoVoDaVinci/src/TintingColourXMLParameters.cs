namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Custom data type to hold and share the name and attributes of a DaVinci Colour Set special colour
	/// </summary>
	public struct TintingColourXMLParameters
	{
		/// <summary>
		/// The name of the colour.
		/// </summary>
		public string TintingColourName;

		/// <summary>
		/// The attributes of the colour, including channel offsets.
		/// </summary>
		public ColourXMLParameters ColourParameters;
	}
}
