namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Modes used for file logging. 
	/// </summary>
	public enum LogMode
	{
		/// <summary>
		/// Overwrite the log file for each run.
		/// </summary>
		Overwrite = 0,

		/// <summary>
		/// Append to the log file.
		/// </summary>
		Append = 1
	}
}
