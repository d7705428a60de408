using System;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// The script quantum, and so the images, that an engine started processing.
	/// </summary>
	public class ImageEventArgs : ThreadedEventArgs
	{
		protected ScriptQuantum _Quantum;

		public string ImageName
		{
			get { return _Quantum.ImageName; }
		}

		public string SectionName
		{
			get { return _Quantum.SectionName; }
		}

		/// <summary>
		/// The number of the quantum's first image in the directory's script; zero for code
		/// outside any image.
		/// </summary>
		public int FirstImageNumber
		{
			get { return _Quantum.FirstImageNumber; }
		}

		public ImageEventArgs(int engineNumber, int globalThreadNumber, ScriptQuantum quantum)
			: base(engineNumber, globalThreadNumber)
		{
			_Quantum = quantum;
		}
	}

	/// <summary>
	/// The images that a script quantum wrote, with the time and resources it took.
	/// </summary>
	public class ImageFinishedEventArgs : ImageEventArgs
	{
		protected string _BaseDirectory;
		protected TimeSpan _ElapsedTime;
		protected int _TotalImagesInDirectory;
		protected string[] _OutputImages;
		protected NumericValueTracker _MemoryUseTracker;
		protected NumericValueTracker _ProcessorTimeTracker;

		public string BaseDirectory
		{
			get { return _BaseDirectory; }
		}

		public TimeSpan ElapsedTime
		{
			get { return _ElapsedTime; }
		}

		/// <summary>
		/// The number in the directory's script of the last image the quantum wrote.
		/// </summary>
		public int GlobalImageNumber
		{
			get { return _Quantum.LastImageNumber; }
		}

		public int ImageCount
		{
			get { return _Quantum.TotalImages; }
		}

		public int TotalImagesInDirectory
		{
			get { return _TotalImagesInDirectory; }
		}

		/// <summary>
		/// The paths of the quantum's output files that exist.
		/// </summary>
		public string[] OutputImages
		{
			get { return _OutputImages; }
		}

		public NumericValueTracker MemoryUseTracker
		{
			get { return _MemoryUseTracker; }
		}

		public NumericValueTracker ProcessorTimeTracker
		{
			get { return _ProcessorTimeTracker; }
		}

		public ImageFinishedEventArgs(int engineNumber, int globalThreadNumber, ScriptQuantum quantum, string baseDirectory,
			TimeSpan elapsedTime, int totalImagesInDirectory, string[] outputImages,
			NumericValueTracker memoryUseTracker, NumericValueTracker processorTimeTracker)
			: base(engineNumber, globalThreadNumber, quantum)
		{
			_BaseDirectory = baseDirectory;
			_ElapsedTime = elapsedTime;
			_TotalImagesInDirectory = totalImagesInDirectory;
			_OutputImages = outputImages;
			_MemoryUseTracker = memoryUseTracker;
			_ProcessorTimeTracker = processorTimeTracker;
		}
	}
}
