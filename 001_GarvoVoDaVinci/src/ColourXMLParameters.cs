namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Custom data type to hold and share the attributes of DaVinci Colour Set special colours and their channel offsets.
	/// </summary>
	public struct ColourXMLParameters
	{
		/// <summary>
		/// The colour space to be used for this colour.
		/// </summary>
		public string Format;

		/// <summary>
		/// The desired channel offset of the red channel, from -255 to 255.
		/// </summary>
		public float Red;

		/// <summary>
		/// The desired channel offset of the green channel, from -255 to 255.
		/// </summary>
		public float Green;

		/// <summary>
		/// The desired channel offset of the blue channel, from -255 to 255.
		/// </summary>
		public float Blue;
	}
}
