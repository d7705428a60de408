namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Enumerates platforms where UVI can be executed. Only Windows (Intel or AMD) and Unix-like platforms are supported.
	/// </summary>
	public enum ExecutionPlatform
	{
		/// <summary>
		/// Windows-compatible platform (Intel or AMD)
		/// </summary>
		Windows = 0,

		/// <summary>
		/// Unix-like platform
		/// </summary>
		UnixLike = 1
	}
}
