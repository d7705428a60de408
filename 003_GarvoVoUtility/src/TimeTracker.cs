/*
 * Records per-element durations as seconds in the inherited value history and turns them, with a
 * current element number and a total count, into remaining-time estimates and text. Start, Stop
 * and Reset set the start and end times and the state under a lock on the instance, and the count
 * setters clamp their input under a per-instance lock. GetTimeRemainingInformation builds a
 * snapshot from the average, median and maximum durations scaled by TimeEstimationScalingFactor.
 * It pushes the average and median into two fixed-length histories that later snapshots compare
 * against for a confidence figure, and it returns the cached snapshot when another call is already
 * computing. Static helpers format spans as colon-separated digits or as words.
 */
using System;
using System.Collections;
using System.Threading;
using System.Text;
using System.Runtime.CompilerServices;

namespace GarvoVo.Utility {
	public class TimeTracker : NumericValueTracker
	{
		public enum TimeTrackerState : int
		{
			Stopped = 0,
			Running = 1
		}
		
		/// <summary>
		/// GetTimeEstimationScalingFactor divides this by the process count: 1 gives 1.1, 4 gives
		/// 0.275, and counts below 1 are treated as 1.
		/// </summary>
		protected const double _TimeEstimationScalingFactorMultiplier = 1.1;
		
		protected TimeTrackerState _CurrentState;

		public TimeTrackerState CurrentState {
			get { return _CurrentState; }
		}
		
		/// <summary>
		/// Multiplies the per-element seconds only in GetTimeRemainingInformation; the standalone
		/// estimate and string methods leave it out.
		/// </summary>
		protected double _TimeEstimationScalingFactor;

		public double TimeEstimationScalingFactor {
			get { return _TimeEstimationScalingFactor; }
			set { _TimeEstimationScalingFactor = value; }
		}

		/// <summary>
		/// Becomes DefaultValue, so an empty history yields this many seconds per element. The
		/// literal 2.6354E7 used as a fallback elsewhere is the same number, and figures equal to
		/// it are kept out of the confidence histories.
		/// </summary>
		public const int DefaultTimeSpanSeconds = 26354000;
		public const string NoTimeRemainingString = "Less than one minute";
		
		/// <summary>
		/// Each history holds 16 slots, and -1 marks a slot not yet filled.
		/// </summary>
		protected int _PreviousEstimationValuesToRetain = 16;
		protected double _NoPreviousDataValue = -1;
		
		public TimeTracker()
		{
			_UpdatingTimeRemainingInformation = false;
			_CurrentState = TimeTrackerState.Stopped;
			
			TimeEstimationScalingFactor = GetTimeEstimationScalingFactor(1);

			// Start sets EndTime to this parsed value; only Stop sets it to the current time.
			_DefaultEndTime = DateTime.Parse("2982-06-27");
			_EstimatedTimeThresholdPercent = .1F;
			
			// Set here as well as in Start, so elapsed time counts from construction when Start is
			// never called.
			_StartTime = DateTime.Now;
			
			_CurrentElementNumber = 0;
			_TotalElementCount = 0;
			
			InitializePreviousValueArray(ref _PreviousAverageValues);
			InitializePreviousValueArray(ref _PreviousMedianValues);
			
			_DefaultValue = DefaultTimeSpanSeconds;
		}
		
		protected void InitializePreviousValueArray(ref double[] targetArray)
		{
			targetArray = new double[_PreviousEstimationValuesToRetain];
			for (int i=0; i<_PreviousEstimationValuesToRetain; i++)
			{
				targetArray[i] = _NoPreviousDataValue;
			}
		}

		protected DateTime _StartTime;

		public DateTime StartTime {
			get { return _StartTime; }
		}
		
		protected DateTime _EndTime;

		public DateTime EndTime {
			get { return _EndTime; }
		}
		
		protected int _CurrentElementNumber;
		
		protected int _TotalElementCount;
		
		protected double[] _PreviousAverageValues;
		
		protected double[] _PreviousMedianValues;
		
		/// <summary>
		/// This instance field hides the static lock of the same name. Base-class methods such as
		/// AddValueThreaded still lock the shared static one, while the count setters and history
		/// updates here lock this per-instance object.
		/// </summary>
		protected readonly object UpdateLockObject = new object();
		
		public void Start()
		{
			lock (this)
			{
				_StartTime = DateTime.Now;
				_EndTime = _DefaultEndTime;
				_CurrentState = TimeTrackerState.Running;
			}
		}
		
		public void Stop()
		{
			lock (this)
			{
				_EndTime = DateTime.Now;
				_CurrentState = TimeTrackerState.Stopped;
			}
		}
		
		/// <summary>
		/// Clears the values and the current element number but keeps the total count and both
		/// confidence histories. Because the array is empty, the next added value reseeds the
		/// minimum and maximum. Start then restarts the clock.
		/// </summary>
		public void Reset()
		{
			lock (this)
			{
				_Values = new double[0];
				_CurrentElementNumber = 0;
			}
			
			Start();
		}
		
		public TimeSpan[] ElapsedTimes {
			get {
				TimeSpan[] retvals = new TimeSpan[_Values.Length];
				
				for (int i=0; i<_Values.Length; i++)
				{
					retvals[i] = TimeSpan.FromSeconds(_Values[i]);
				}
			
				return retvals;
			}
		}
		
		protected DateTime _DefaultEndTime;
		
		protected float _EstimatedTimeThresholdPercent;

		public float EstimatedTimeThresholdPercent {
			get { return _EstimatedTimeThresholdPercent; }
			set
			{
				lock (this)
				{
					_EstimatedTimeThresholdPercent = value;
				}
			}
		}

		/// <summary>
		/// Clamped to 0 through TotalElementCount, so set the total first: setting 5 while the
		/// total is 0 stores 0.
		/// </summary>
		public int CurrentElementNumber {
			get { return _CurrentElementNumber; }
			set {
				lock (UpdateLockObject)
				{
					if (value < 0)
						_CurrentElementNumber = 0;
					else if (value > _TotalElementCount)
						_CurrentElementNumber = _TotalElementCount;
					else
						_CurrentElementNumber = value;
				}
			}
		}

		/// <summary>
		/// Negative input becomes 0; lowering the total does not re-clamp CurrentElementNumber.
		/// </summary>
		public int TotalElementCount {
			get { return _TotalElementCount; }
			set {
				lock (UpdateLockObject)
				{
					if (value >= 0)
						_TotalElementCount = value;
					else
						_TotalElementCount = 0;
				}
			}
		}
		
		protected TimeRemainingInformation _LastTimeRemainingInformation;
		
		protected readonly object TimeRemainingLockObject = new object();
		
		/// <summary>
		/// Set and tested under TimeRemainingLockObject so that only one
		/// GetTimeRemainingInformation call computes at a time.
		/// </summary>
		protected bool _UpdatingTimeRemainingInformation;

		/// <summary>
		/// Filters out slots equal to the -1 marker and returns the rest, in stored order, as a
		/// double array.
		/// </summary>
		protected double[] GetValidPreviousDataValues(double[] previousDataValues)
		{
			ArrayList validValues = new ArrayList();
			double val;
			bool valIsValid;
			
			foreach (double d in previousDataValues)
			{
				val = d;
				valIsValid = true;
				
				if (val == _NoPreviousDataValue)
					valIsValid = false;
				
				if (valIsValid)
					validValues.Add(val);
			}
			
			return (double[])validValues.ToArray(_NoPreviousDataValue.GetType());
		}
		
		/// <summary>
		/// Shifts every entry one slot toward the front, dropping the oldest at index 0, and writes
		/// the new value in the last slot. It then replaces the caller's array through the ref
		/// parameter, so the length stays fixed.
		/// </summary>
		protected void AddPreviousDataValue(ref double[] previousDataArray, double newValue)
		{
			double[] newArray = new double[previousDataArray.Length];
			
			Array.Copy(previousDataArray, 1, newArray, 0, previousDataArray.Length-1);
			
			newArray[previousDataArray.Length-1] = newValue;
			
			previousDataArray = newArray;
		}
		
		/// <summary>
		/// Compares the current figure with the mean of the filled history slots. Since
		/// GetPercentChange returns 1 minus the smaller-to-larger ratio, the confidence is that
		/// ratio itself: a history mean of 10 and a current 8 give 0.8. With no filled slot the
		/// result is 0.
		/// </summary>
		protected float GetConfidence(double[] previousValues, double currentValue)
		{
			double[] validPreviousValues = GetValidPreviousDataValues(previousValues);
			
			if (validPreviousValues.Length == 0)
				return 0;
			
			double previousAverageVal = GetAverageValue(validPreviousValues);
			
			float percentChange = GetPercentChange(previousAverageVal, currentValue);
			
			float confidence = 1 - percentChange;
			
			return confidence;
		}
		
		public static double GetTimeEstimationScalingFactor(double simultaneousProcessCount)
		{
			return _TimeEstimationScalingFactorMultiplier / Math.Max(1, simultaneousProcessCount);
		}
		
		public TimeRemainingInformation GetTimeRemainingInformation()
		{
			return GetTimeRemainingInformation(GetRemainingElementCount());
		}
		
		public TimeRemainingInformation GetTimeRemainingInformation(double remainingElementCount)
		{
			bool shouldUpdate = true;
			
			// The flag is tested and set together under the lock. A caller that finds it set skips
			// the work and gets the last stored snapshot, which before the first completed
			// computation is the default struct with zero spans and null strings.
			lock (TimeRemainingLockObject)
			{
				if (_UpdatingTimeRemainingInformation)
					shouldUpdate = false;
				else
					_UpdatingTimeRemainingInformation = true;
			}
			
			if (shouldUpdate)
			{
				TimeRemainingInformation retval = new TimeRemainingInformation();
				Exception lastException;
						
				retval.TotalElapsedTime = GetTotalElapsedTime();
						
				retval.AverageTimePerElement = GetAverageTimePerElement();
				retval.MedianTimePerElement = GetMedianTimePerElement();
				// The maximum covers every value since the history was last empty, including
				// values already trimmed away.
				retval.MaxTimePerElement = TimeSpan.FromSeconds(Maximum);
				
				retval.AverageTimePerElementLongString = GetLongFormattedTimeSpanString(retval.AverageTimePerElement);
				retval.MedianTimePerElementLongString = GetLongFormattedTimeSpanString(retval.MedianTimePerElement);
				
				retval.AverageTimePerElementShortString = GetShortFormattedTimeSpanString(retval.AverageTimePerElement);
				retval.MedianTimePerElementShortString = GetShortFormattedTimeSpanString(retval.MedianTimePerElement);

				try
				{
					// The per-element time is scaled before it is multiplied by the remaining
					// count: 2 seconds, factor 1.1 and 100 elements give 220 seconds. A failure
					// stores the same 2.6354E7 seconds as the default.
					retval.EstimatedTimeRemainingAverage = GetEstimatedRemainingTime(TimeSpan.FromSeconds(retval.AverageTimePerElement.TotalSeconds * TimeEstimationScalingFactor), remainingElementCount);
				}
				catch (Exception ex)
				{
					lastException = ex;
					retval.EstimatedTimeRemainingAverage = TimeSpan.FromSeconds(2.6354E7);
				}
				
				try
				{
					retval.EstimatedTimeRemainingMedian = GetEstimatedRemainingTime(TimeSpan.FromSeconds(retval.MedianTimePerElement.TotalSeconds * TimeEstimationScalingFactor), remainingElementCount);
				}
				catch (Exception ex)
				{
					lastException = ex;
					retval.EstimatedTimeRemainingMedian = TimeSpan.FromSeconds(2.6354E7);
				}
				
				try
				{
					retval.EstimatedTimeRemainingMax = GetEstimatedRemainingTime(TimeSpan.FromSeconds(Maximum * TimeEstimationScalingFactor), remainingElementCount);
				}
				catch (Exception ex)
				{
					lastException = ex;
					retval.EstimatedTimeRemainingMax = TimeSpan.FromSeconds(2.6354E7);
				}
				
				// Confidence is taken before this snapshot's figures join the histories, so it
				// compares only with earlier snapshots.
				retval.EstimatedTimeRemainingAverageConfidence = GetConfidence(_PreviousAverageValues, retval.AverageTimePerElement.TotalSeconds);
				retval.EstimatedTimeRemainingMedianConfidence = GetConfidence(_PreviousMedianValues, retval.MedianTimePerElement.TotalSeconds);
				
				retval.TotalElapsedTimeLongString = GetLongFormattedTimeSpanString(retval.TotalElapsedTime);
				retval.TotalElapsedTimeShortString = GetShortFormattedTimeSpanString(retval.TotalElapsedTime);
				
				retval.EstimatedTimeRemainingAverageLongString = GetLongFormattedTimeSpanString(retval.EstimatedTimeRemainingAverage);
				retval.EstimatedTimeRemainingMedianLongString = GetLongFormattedTimeSpanString(retval.EstimatedTimeRemainingMedian);
				retval.EstimatedTimeRemainingMaxLongString = GetLongFormattedTimeSpanString(retval.EstimatedTimeRemainingMax);
				
				retval.EstimatedTimeRemainingAverageShortString = GetShortFormattedTimeSpanString(retval.EstimatedTimeRemainingAverage);
				retval.EstimatedTimeRemainingMedianShortString = GetShortFormattedTimeSpanString(retval.EstimatedTimeRemainingMedian);
				retval.EstimatedTimeRemainingMaxShortString = GetShortFormattedTimeSpanString(retval.EstimatedTimeRemainingMax);
				
				retval.EstimatedTimeRemainingLongString = GetEstimatedTimeRemainingLongString(retval.EstimatedTimeRemainingAverage, retval.EstimatedTimeRemainingMedian, retval.EstimatedTimeRemainingMax);
				retval.EstimatedTimeRemainingShortString = GetEstimatedTimeRemainingShortString(retval.EstimatedTimeRemainingAverage, retval.EstimatedTimeRemainingMedian, retval.EstimatedTimeRemainingMax);
				
				_LastTimeRemainingInformation = retval;
				// The history update runs on this thread, so it finishes before the flag is
				// cleared.
				AddPreviousValuesFromTimeRemainingInformationFunction(retval.AverageTimePerElement.TotalSeconds, retval.MedianTimePerElement.TotalSeconds);
				
				_UpdatingTimeRemainingInformation = false;
				
				return retval;
			}
			else
			{
				return _LastTimeRemainingInformation;
			}
		}
		
		/// <summary>
		/// Starts a new thread for the history update and passes both figures as a two-element
		/// array; any failure to start it is discarded.
		/// </summary>
		protected void AddPreviousValuesFromTimeRemainingInformationThreaded(double totalSecondsAverage, double totalSecondsMedian)
		{
			try
			{
				Thread addValuesThread = new Thread(new ParameterizedThreadStart(AddPreviousValuesFromTimeRemainingInformationThreadTarget));
				
				addValuesThread.Start(new double[] { totalSecondsAverage, totalSecondsMedian });
			}
			catch (Exception)
			{
			}
		}
		
		/// <summary>
		/// Anything but a two-element double array is ignored, and exceptions from the update are
		/// discarded.
		/// </summary>
		protected void AddPreviousValuesFromTimeRemainingInformationThreadTarget(object obj)
		{
			if (obj is double[])
			{
				try
				{
					double[] values = (double[])obj;
					
					if (values.Length == 2)
					{
						AddPreviousValuesFromTimeRemainingInformationFunction(values[0], values[1]);
					}
				}
				catch (Exception)
				{
				}
			}
		}
		
		protected void AddPreviousValuesFromTimeRemainingInformationFunction(double totalSecondsAverage, double totalSecondsMedian)
		{
			lock (UpdateLockObject)
			{
				// Figures equal to DefaultTimeSpanSeconds come from an empty history or a failed
				// calculation, so they are left out and do not pull the confidence mean.
				if (totalSecondsAverage != DefaultTimeSpanSeconds)
					AddPreviousDataValue(ref _PreviousAverageValues, totalSecondsAverage);
				
				if (totalSecondsMedian != DefaultTimeSpanSeconds)
					AddPreviousDataValue(ref _PreviousMedianValues, totalSecondsMedian);
			}
		}
		
		/// <summary>
		/// Measured from the start time to now, so it keeps growing after Stop; EndTime is not used
		/// here.
		/// </summary>
		public TimeSpan GetTotalElapsedTime()
		{
			return DateTime.Now - _StartTime;
		}
		
		public string GetTotalElapsedTimeShortString()
		{
			return GetShortFormattedTimeSpanString(GetTotalElapsedTime());
		}
		
		public string GetTotalElapsedTimeLongString()
		{
			return GetLongFormattedTimeSpanString(GetTotalElapsedTime());
		}
		
		/// <summary>
		/// These estimates are not scaled, and the third time passed is the per-element maximum
		/// itself rather than that maximum times the remaining count.
		/// </summary>
		public string GetEstimatedTimeRemainingLongString()
		{
			return GetEstimatedTimeRemainingLongString(GetEstimatedRemainingTimeAverage(), GetEstimatedRemainingTimeMedian(), TimeSpan.FromSeconds(Maximum));
		}
		
		public string GetEstimatedTimeRemainingLongString(TimeSpan avgTime, TimeSpan medTime, TimeSpan maxTime)
		{
			return GetEstimatedTimeRemainingString(avgTime, medTime, maxTime, true);
		}
		
		public string GetEstimatedTimeRemainingShortString()
		{
			return GetEstimatedTimeRemainingShortString(GetEstimatedRemainingTimeAverage(), GetEstimatedRemainingTimeMedian(), TimeSpan.FromSeconds(Maximum));
		}
		
		public string GetEstimatedTimeRemainingShortString(TimeSpan avgTime, TimeSpan medTime, TimeSpan maxTime)
		{
			return GetEstimatedTimeRemainingString(avgTime, medTime, maxTime, false);
		}
		
		/// <summary>
		/// Takes t as the smaller of median and average, swaps so that maxTime holds the larger of
		/// t and maxTime, then measures the gap between them. A zero gap, or one below
		/// EstimatedTimeThresholdPercent of maxTime (0.1 by default), shows maxTime alone: 100, 100
		/// and 105 seconds give a gap of 5, about 0.048 of 105. Otherwise a range is shown: median
		/// 90, average 100 and maximum 200 seconds give the short text 00:00:01:30 - 00:00:03:20.
		/// </summary>
		protected string GetEstimatedTimeRemainingString(TimeSpan avgTime, TimeSpan medTime, TimeSpan maxTime, bool useLongFormat)
		{
			try
			{
				TimeSpan minTime = maxTime;
			
				TimeSpan t = medTime;
			
				if (medTime > avgTime)
					t = avgTime;
			
				if (t > maxTime)
				{
					TimeSpan a = t;
			
					t = maxTime;
			
					maxTime = a;
				}
			
				minTime = maxTime - t;

				if (minTime.TotalSeconds == 0 || ((float)minTime.TotalSeconds / (float)maxTime.TotalSeconds) < _EstimatedTimeThresholdPercent)
				{
					if (useLongFormat)
						return GetLongFormattedTimeSpanString(maxTime);
					else
						return GetShortFormattedTimeSpanString(maxTime);
				}
				else if (useLongFormat)
				{
					// A zero lower bound with a positive upper bound reads as the upper bound or
					// less.
					if (t.TotalSeconds == 0 && maxTime.TotalSeconds > 0)
						return GetLongFormattedTimeSpanString(maxTime) + " or less";
					else
						return "Between " + GetLongFormattedTimeSpanString(t) + " and " + GetLongFormattedTimeSpanString(maxTime);
				}
				else
					return GetShortFormattedTimeSpanString(t) + " - " + GetShortFormattedTimeSpanString(maxTime);
			}
			catch (Exception ex)
			{
				// Any exception becomes a message string rather than reaching the caller.
				return "Error during calculation: '" + ex.Message + "'";
			}
		}
		
		/// <summary>
		/// An empty history yields DefaultTimeSpanSeconds through DefaultValue, and an exception
		/// from the conversion falls back to the same 2.6354E7 seconds.
		/// </summary>
		public TimeSpan GetMedianTimePerElement()
		{
			TimeSpan retVal = TimeSpan.FromSeconds(2.6354E7);
			
			try
			{
				retVal = TimeSpan.FromSeconds(GetMedianValue());
			}
			catch (Exception)
			{
				retVal = TimeSpan.FromSeconds(2.6354E7);
			}
			
			return retVal;
		}
		
		public TimeSpan GetAverageTimePerElement()
		{
			TimeSpan retVal = TimeSpan.FromSeconds(2.6354E7);
			
			try
			{
				retVal = TimeSpan.FromSeconds(GetAverageValue());
			}
			catch (Exception)
			{
				retVal = TimeSpan.FromSeconds(2.6354E7);
			}
			
			return retVal;
		}

		public int GetRemainingElementCount()
		{
			return _TotalElementCount - _CurrentElementNumber;
		}
		
		public TimeSpan GetEstimatedRemainingTimeAverage()
		{
			return GetEstimatedRemainingTime(GetAverageTimePerElement(), GetRemainingElementCount());
		}
		
		public TimeSpan GetEstimatedRemainingTimeMedian()
		{
			return GetEstimatedRemainingTime(GetMedianTimePerElement(), GetRemainingElementCount());
		}
		
		/// <summary>
		/// Only whole seconds are kept: the product is cast to long, so 2.5 seconds per element
		/// over 3 elements gives 7 seconds.
		/// </summary>
		protected TimeSpan GetEstimatedRemainingTime(TimeSpan timePerElement, double remainingElements)
		{
			// With no total count set, or an estimate past the range of a TimeSpan (as the
			// placeholder time per element gives for many elements), the estimate is the
			// placeholder default rather than zero.
			if (_TotalElementCount < 1 || timePerElement.TotalSeconds * remainingElements >= TimeSpan.MaxValue.TotalSeconds)
				return TimeSpan.FromSeconds(_DefaultValue);
			else
				return TimeSpan.FromSeconds((long)(timePerElement.TotalSeconds * remainingElements));
		}
		
		/// <summary>
		/// Each part is padded to two digits but not cut, so 3725 seconds gives 00:01:02:05 and 100
		/// days shows as 100 in the first part.
		/// </summary>
		public static string GetShortFormattedTimeSpanString(TimeSpan span)
		{
			StringBuilder builder = new StringBuilder();
			
			// Every part but the last is followed by a colon.
			builder.Append(string.Format("{0:00}:", span.Days));
			builder.Append(string.Format("{0:00}:", span.Hours));
			builder.Append(string.Format("{0:00}:", span.Minutes));
			builder.Append(string.Format("{0:00}", span.Seconds));

			return builder.ToString();
		}
		
		public static string GetLongFormattedTimeSpanString(TimeSpan span)
		{
			return GetLongFormattedTimeSpanString(span, -1);
		}
		
		/// <summary>
		/// Days and hours appear when nonzero, minutes appear when nonzero, and seconds appear only
		/// when neither days nor hours did. So 3725 seconds gives 1 Hour, 2 Minutes, and 90 seconds
		/// gives 1 Minute, 30 Seconds. The trailing comma is cut and a zero span gives
		/// NoTimeRemainingString. A confidence of 0 or more is appended as a whole percent, so
		/// 0.806 gives 80%.
		/// </summary>
		public static string GetLongFormattedTimeSpanString(TimeSpan span, float confidence)
		{
			StringBuilder builder = new StringBuilder();
			bool noElementsShown = true;
			string retVal;
			int pct;
			
			if (AddElapsedTimeElement(ref builder, span.Days, "Day"))
				noElementsShown = false;

			if (AddElapsedTimeElement(ref builder, span.Hours, "Hour"))
				noElementsShown = false;

			AddElapsedTimeElement(ref builder, span.Minutes, "Minute");
			
			if (noElementsShown)
			{
				AddElapsedTimeElement(ref builder, span.Seconds, "Second");
			}
			
			retVal = builder.ToString().Trim();
			
			if (retVal.Length > 1)
			{
				if (retVal.Substring(retVal.Length-1) == ",")
					retVal = retVal.Substring(0, retVal.Length-1);
				
				if (confidence >= 0)
				{
					pct = (int)(confidence*100);
					
					retVal = retVal + " (Confidence: " + string.Format("{0:0}", pct) + "%)";
				}
			}
			else
			{
				retVal = NoTimeRemainingString;
			}
			
			return retVal;
		}
		
		/// <summary>
		/// Appends the count and the name, with an s above 1 and a trailing comma and space, and
		/// reports whether anything was appended; zero or negative values add nothing.
		/// </summary>
		protected static bool AddElapsedTimeElement(ref StringBuilder builder, int elementValue, string elementName)
		{
			bool retVal = false;

			if (elementValue > 0)
			{
				builder.Append(elementValue.ToString());
				builder.Append(" ");
				builder.Append(elementName);
				
				if (elementValue > 1)
					builder.Append("s");
				
				builder.Append(", ");
				
				retVal = true;
			}
			
			return retVal;
		}

		/// <summary>
		/// Stored in seconds through AddValue, so failures are discarded and the history is trimmed
		/// like any other value.
		/// </summary>
		public void AddElapsedTime(TimeSpan newSpan)
		{
			AddValue(newSpan.TotalSeconds);
		}
	}
}
