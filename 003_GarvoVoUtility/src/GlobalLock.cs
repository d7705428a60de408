/*
 * One static object that code can share as a lock target.
 */
namespace GarvoVo.Utility
{
	public static class GlobalLock
	{
		public static object LockObject = new object();
	}
}
