namespace GarvoVo.DaVinci
{
	/// <summary>
	/// An enumeration of possible color depths.
	/// </summary>
	public enum BitsPerChannel
	{
		/// <summary>
		/// Eight bits, or one byte, per channel.
		/// </summary>
		EightByte = 0,

		/// <summary>
		/// Sixteen bits, or two bytes, per channel.
		/// </summary>
		SixteenShort = 1,

		/// <summary>
		/// Thirty two bits, or four bytes, per channel.
		/// </summary>
		ThirtyTwoFloat = 2,

		/// <summary>
		/// Sixty four bits, or eight bytes, per channel.
		/// </summary>
		SixtyFourDouble = 3
	}
}
