using System;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// The directory that an engine started or finished processing.
	/// </summary>
	public class DirectoryProcessingArgs : ThreadedEventArgs
	{
		protected string _DirectoryPath;
		protected TimeSpan _ElapsedTime;

		public string DirectoryPath
		{
			get { return _DirectoryPath; }
		}

		/// <summary>
		/// The time spent on the directory so far; zero when processing starts.
		/// </summary>
		public TimeSpan ElapsedTime
		{
			get { return _ElapsedTime; }
		}

		public DirectoryProcessingArgs(int engineNumber, int globalThreadNumber, string directoryPath, TimeSpan elapsedTime)
			: base(engineNumber, globalThreadNumber)
		{
			_DirectoryPath = directoryPath;
			_ElapsedTime = elapsedTime;
		}
	}
}
