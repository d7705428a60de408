using System;
using System.IO;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// The base of the classes that watch a TMSBEngineController's events and report them.
	/// </summary>
	public class TMSBEngineMonitor : IDisposable
	{
		protected TMSBEngineController _Controller;
		protected OutputLevel _OutputLevel;
		/// <summary>
		/// Tracks the time per directory across the whole run.
		/// </summary>
		protected TimeTracker _MetaTracker;
		protected bool _Disposed;
		protected string _CurrentSection;

		public TMSBEngineMonitor(TMSBEngineController controller, OutputLevel outputLevel)
		{
			_Controller = controller;
			_OutputLevel = outputLevel;
			_MetaTracker = new TimeTracker();
			_MetaTracker.TimeEstimationScalingFactor = TimeTracker.GetTimeEstimationScalingFactor(controller.EngineControllerConfiguration.EngineThreadCount);
			_MetaTracker.Start();
			_Disposed = false;
			_CurrentSection = "";
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			_Disposed = true;
		}

		public static string GetCurrentDateTimeString()
		{
			return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>
		/// For example "directory 2 of 5: '/data/scan2'".
		/// </summary>
		protected string GetDirectoryInfoString(DirectoryProcessingArgs d)
		{
			return "directory " + _MetaTracker.CurrentElementNumber.ToString() + " of " + _MetaTracker.TotalElementCount.ToString()
				+ ": '" + d.DirectoryPath + "'";
		}

		/// <summary>
		/// An estimate is worth showing when work remains and the tracker has a time to base it
		/// on.
		/// </summary>
		protected bool DisplayEstimatedTimeRemaining(TimeRemainingInformation tri, int remainingElementCount)
		{
			return remainingElementCount > 0 && tri.EstimatedTimeRemainingAverage.TotalSeconds < TimeTracker.DefaultTimeSpanSeconds;
		}

		protected static void ThrowFileIOException(string filePath, string action, Exception ex)
		{
			throw new IOException("Unable to " + action + " '" + filePath + "'. The error message was '" + ex.Message + "'.", ex);
		}
	}
}
