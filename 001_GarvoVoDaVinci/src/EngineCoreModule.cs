namespace GarvoVo.DaVinci
{
	/// <summary>
	/// A TMSBEngineCore and whether it has been committed
	/// </summary>
	public struct EngineCoreModule
	{
		/// <summary>
		/// The TMSBEngineCore object to queue up
		/// </summary>
		public TMSBEngineCore EngineCore;

		/// <summary>
		/// Indicates whether the calculations contained in the TMSBEngineCore object is ready for execution by a TMSBEngine
		/// </summary>
		public bool Committed;
	}
}
