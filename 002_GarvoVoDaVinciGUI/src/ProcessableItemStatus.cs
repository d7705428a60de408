namespace GarvoVo.DaVinci.GUI
{
	/// <summary>
	/// Possible states for a ProcessableImage
	/// </summary>
	public enum ProcessableItemStatus
	{
		/// <summary>
		/// The image is currently being processed
		/// </summary>
		Processing,
		/// <summary>
		/// The image is in the queue to be processed
		/// </summary>
		Queued,
		/// <summary>
		/// An error occurred
		/// </summary>
		Error,
		/// <summary>
		/// The processing failed
		/// </summary>
		Failed,
		/// <summary>
		/// The image finished processing
		/// </summary>
		Finished
	}
}
