/*
 * Two platform values backed by int: Windows is 0 and UnixLike is 1.
 */
namespace GarvoVo.Utility {
	public enum ExecutionPlatform : int
	{
		Windows,
		UnixLike
	}
}
