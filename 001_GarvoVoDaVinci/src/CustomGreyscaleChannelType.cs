namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Options for custom greyscale channel creation
	/// </summary>
	public enum CustomGreyscaleChannelType
	{
		/// <summary>
		/// The custom channel type is not set
		/// </summary>
		None = 0,

		/// <summary>
		/// The custom channel will be created from a band category
		/// </summary>
		BandCategory = 1,

		/// <summary>
		/// The custom channel will be created from custom script code
		/// </summary>
		CustomScriptCode = 2
	}
}
