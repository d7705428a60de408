namespace GarvoVo.DaVinci
{
	/// <summary>
	/// An enumeration of TrueSpectrum Shiva Backend configuration file types.
	/// </summary>
	public enum TMSBConfigurationFileType
	{
		/// <summary>
		/// Input configuration file
		/// </summary>
		Input = 0,

		/// <summary>
		/// Output configuration file
		/// </summary>
		Output = 1,

		/// <summary>
		/// Custom colour set configuration file
		/// </summary>
		Colour = 2,

		/// <summary>
		/// Processing configuration file
		/// </summary>
		Processing = 3,

		/// <summary>
		/// Transformation profile list configuration file
		/// </summary>
		TransformationProfileList = 4,

		/// <summary>
		/// Execution options configuration file
		/// </summary>
		ExecutionOptions = 5
	}
}
