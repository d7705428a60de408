namespace GarvoVo.DaVinci
{
	/// <summary>
	/// A TMSBEngine, and a flag indicating whether this module has been processed and is ready for the next.
	/// </summary>
	public struct EngineModule
	{
		/// <summary>
		/// The core engine to be executed
		/// </summary>
		public TMSBEngine Engine;

		/// <summary>
		/// True if this module is ready for execution
		/// </summary>
		public bool Committed;
	}
}
