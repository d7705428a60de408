namespace GarvoVo.DaVinci
{
	/// <summary>
	/// The types of channel reference that can be used in a custom channel
	/// </summary>
	public enum CustomChannelReferenceType
	{
		/// <summary>
		/// The reference is not set
		/// </summary>
		None = 0,

		/// <summary>
		/// The reference is to a user text band by name
		/// </summary>
		BandByName = 1,

		/// <summary>
		/// The reference is to an existing channel by name
		/// </summary>
		ChannelByName = 2,

		/// <summary>
		/// The reference is to a pre-defined ("special") band by name
		/// </summary>
		SpecialBand = 3
	}
}
