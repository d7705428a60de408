namespace GarvoVo.DaVinci
{
	/// <summary>
	/// The data necessary to create a calculated channel.
	/// </summary>
	public struct CalculatedChannelSet
	{
		/// <summary>
		/// The configuration data used to create the calculated channel.
		/// </summary>
		public CalculatedChannelCombinationConfig Config;

		/// <summary>
		/// The actual GreyscaleChannel objects that will be combined to create the final greyscale channel.
		/// </summary>
		public GreyscaleChannel[] Channels;
	}
}
