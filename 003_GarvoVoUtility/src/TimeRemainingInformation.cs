/*
 * Public fields holding one snapshot of timing figures from
 * TimeTracker.GetTimeRemainingInformation: elapsed time, per-element average, median and maximum,
 * the remaining-time estimates from each, and each as long and short text. Being a struct, every
 * returned snapshot is an independent copy.
 */
using System;

namespace GarvoVo.Utility {
	public struct TimeRemainingInformation
	{
		public TimeSpan TotalElapsedTime;

		public TimeSpan AverageTimePerElement;
		
		public TimeSpan MedianTimePerElement;
		
		public TimeSpan MaxTimePerElement;

		public string AverageTimePerElementLongString;
		
		public string MedianTimePerElementLongString;

		public string AverageTimePerElementShortString;
		
		public string MedianTimePerElementShortString;

		public TimeSpan EstimatedTimeRemainingAverage;
		
		public TimeSpan EstimatedTimeRemainingMedian;
		
		public TimeSpan EstimatedTimeRemainingMax;
		
		/// <summary>
		/// Comes from GetConfidence and lies between 0 and 1, where 1 means the current figure
		/// equals the history mean.
		/// </summary>
		public float EstimatedTimeRemainingAverageConfidence;
		
		public float EstimatedTimeRemainingMedianConfidence;

		public string TotalElapsedTimeLongString;
		
		public string TotalElapsedTimeShortString;

		public string EstimatedTimeRemainingAverageLongString;
		
		public string EstimatedTimeRemainingMedianLongString;
		
		public string EstimatedTimeRemainingMaxLongString;

		public string EstimatedTimeRemainingAverageShortString;
		
		public string EstimatedTimeRemainingMedianShortString;
		
		public string EstimatedTimeRemainingMaxShortString;

		public string EstimatedTimeRemainingLongString;
		
		public string EstimatedTimeRemainingShortString;
	}
}
