namespace GarvoVo.DaVinci
{
	/// <summary>
	/// An enumeration of possible states of a thread of the core engine.
	/// </summary>
	public enum TMSBEngineState
	{
		/// <summary>
		/// Initializing objects
		/// </summary>
		Initializing = 0,

		/// <summary>
		/// Ready to process
		/// </summary>
		Running = 1,

		/// <summary>
		/// Currently Pausing (shuts down processing core)
		/// </summary>
		Pausing = 2,

		/// <summary>
		/// Temporarily halted
		/// </summary>
		Paused = 3,

		/// <summary>
		/// Restarting processing core
		/// </summary>
		Resuming = 4,

		/// <summary>
		/// Stopping (shuts down thread)
		/// </summary>
		Stopping = 5,

		/// <summary>
		/// Thread is dead
		/// </summary>
		Stopped = 6,

		/// <summary>
		/// Done processing for this image
		/// </summary>
		Finished = 7
	}
}
