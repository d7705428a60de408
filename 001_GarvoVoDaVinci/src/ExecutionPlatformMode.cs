namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Options for execution-platform mode
	/// </summary>
	public enum ExecutionPlatformMode
	{
		/// <summary>
		/// Platform mode will be determined by the operating system
		/// </summary>
		Automatic = 0,

		/// <summary>
		/// Force the executable formats to Windows format, regardless of the operating system
		/// </summary>
		ForceWindows = 1,

		/// <summary>
		/// Force the executable formats to Unix-like format, regardless of the operating system
		/// </summary>
		ForceUnixLike = 2
	}
}
