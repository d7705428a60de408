using GarvoVo.DaVinci;
namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Contains information about the event that is called when
	/// <see cref="ImageCube.GetScriptCode" /> has been called in
	/// a specific thread, and has finished generating a thread-
	/// specific script, and before the engine starts executing
	/// the generated script.
	/// </summary>
	public class CubeScriptGeneratedEventArgs:ThreadedEventArgs
	{
		/// <summary>
		/// A store for the value of the
		/// <see cref="TotalImageCount" /> property.
		/// </summary>
		protected int _TotalImageCount;
		/// <summary>
		/// The total number of images that will be
		/// created during the task this instance is being
		/// notified about.
		/// </summary>
		public int TotalImageCount
		{
			get { return _TotalImageCount; }
		}
		#region constructors
		/// <summary>
		/// Constructs a new instance of the
		/// <see cref="CubeScriptGeneratedEventArgs" /> class.
		/// </summary>
		/// <param name="engineNumber">
		/// The number of the engine on which the thread which
		/// calls this procedure is running. -1 if not running
		/// in a multithreaded mode.
		/// </param>
		/// <param name="globalThreadNumber">
		/// The number of the thread which calls this procedure.
		/// 0 if not running in a multithreaded mode.
		/// </param>
		/// <param name="totalImageCount">
		/// The total number of images that will be created
		/// during the task this event instance is being
		/// notified about.
		/// </param>
		public CubeScriptGeneratedEventArgs(int engineNumber,
			int globalThreadNumber, int totalImageCount):
			base(engineNumber, globalThreadNumber)
		{
			// The count is fixed when the instance is built, since the property has no setter.
			_TotalImageCount = totalImageCount;
		}
		#endregion
	}
}
