namespace GarvoVo.DaVinci
{
	/// <summary>
	/// A spectral band read from an input file, and a flag set by an image-editing plugin.
	/// </summary>
	public struct SpectralBandWithFlag
	{
		/// <summary>
		/// The spectral band
		/// </summary>
		public SpectralBand Band;

		/// <summary>
		/// The flag: true or false
		/// </summary>
		public bool Flag;
	}
}
