/*
 * Keeps a history of double values in an array, together with the smallest and largest value seen,
 * and derives the latest, median and average value from it. AddValue discards any exception and
 * passes the value through a wrapper to AddValueThreaded. Under a lock shared by every instance,
 * that method grows the array by one and widens the extremes, then trims the oldest values once
 * the count passes MaxValueCount. Median and average fall back to DefaultValue when the history is
 * empty. Static helpers turn a byte count into text with decimal or binary unit suffixes and
 * measure how far apart two values are as a fraction from 0 to 1.
 */
using System;

namespace GarvoVo.Utility {
	public class NumericValueTracker
	{
		public double DefaultValue {
			get { return _DefaultValue; }
		}
		
		protected const int _DefaultMaxValueCount = 128;
		protected const int _DefaultMaxWindowSize = 64;
		
		public const string DefaultString = "Waiting For Data...";
		
		protected double[] _Values;

		public double[] Values {
			get { return _Values; }
		}
		
		protected double _Maximum;

		public double Maximum {
			get { return _Maximum; }
		}
		
		protected double _Minimum;

		public double Minimum {
			get { return _Minimum; }
		}
		
		protected int _MaxValueCount;

		public int MaxValueCount {
			get { return _MaxValueCount; }
			set { _MaxValueCount = value; }
		}
		
		protected int _MaxValueCountWindowSize;

		public int MaxValueCountWindowSize {
			get { return _MaxValueCountWindowSize; }
			set { _MaxValueCountWindowSize = value; }
		}
		
		protected double _DefaultValue;
		
		/// <summary>
		/// Static, so every instance of this class and of its subclasses shares one lock for the
		/// array updates in AddValueThreaded and CheckArraySize.
		/// </summary>
		protected static readonly object UpdateLockObject = new object();
		
		/// <summary>
		/// Reads the last element, which is the newest value; with no values yet it gives
		/// DefaultValue instead.
		/// </summary>
		public double CurrentValue {
			get {
				if (_Values.Length > 0)
					return _Values[_Values.Length-1];
				else
					return _DefaultValue;
			}
		}

		public NumericValueTracker()
		{
			_Values = new double[0];
			_MaxValueCount = _DefaultMaxValueCount;
			_MaxValueCountWindowSize = _DefaultMaxWindowSize;
			_Minimum = 0;
			_Maximum = 0;
			_DefaultValue = -1;
		}
		
		/// <summary>
		/// Any exception from adding is discarded, so a failed add gives the caller no sign of it.
		/// </summary>
		public void AddValue(double newValue)
		{
			try
			{
				AddValueThreadedWrapper(newValue);
			}
			catch (Exception)
			{
			}
		}
		
		protected void AddValueThreadedWrapper(object obj)
		{
			// Only a boxed double is added; any other object is ignored.
			if (obj is double)
			{
				try
				{
					AddValueThreaded((double)obj);
				}
				catch (Exception)
				{
				}
			}
		}

		protected void AddValueThreaded(double newValue)
		{
			bool isFirstValue = false;
			
			lock (UpdateLockObject)
			{
				// The first value, or the first after the array was emptied, seeds both extremes,
				// and later values only widen them: adding 5, 3 and 8 gives minimum 3 and maximum
				// 8. Trimming never narrows them again.
				if (_Values == null || _Values.Length == 0)
				{
					_Values = new double[1];
					isFirstValue = true;
				}
				else
				{
					Array.Resize(ref _Values, _Values.Length + 1);
				}
				
				_Values[_Values.Length-1] = newValue;
				
				if (isFirstValue)
				{
					_Maximum = newValue;
					_Minimum = newValue;
				}
				else
				{
					if (newValue < _Minimum)
						_Minimum = newValue;

					if (newValue > _Maximum)
						_Maximum = newValue;
				}
			}
			
			// Takes the shared lock again, so a trim and a concurrent add never both replace the
			// array.
			CheckArraySize();
		}
		
		/// <summary>
		/// Only raises the maximum, never lowers it, and runs without taking the lock.
		/// </summary>
		public void UpdateMaximum(double newMax)
		{
			if (newMax > _Maximum)
			{
				_Maximum = newMax;
			}
		}
		
		public void UpdateMinimum(double newMin)
		{
			if (newMin < _Minimum)
			{
				_Minimum = newMin;
			}
		}
		
		/// <summary>
		/// When the count passes MaxValueCount, only the newest MaxValueCount minus
		/// MaxValueCountWindowSize values are kept. With 128 and 64, the 129th value leaves 64
		/// values, taken from indexes 65 to 128, so the value just added stays. The window size
		/// must stay below MaxValueCount or the new size goes negative.
		/// </summary>
		protected void CheckArraySize()
		{
			int newSize;
			double[] newArray;
			
			lock (UpdateLockObject)
			{
				if (_Values.Length > _MaxValueCount)
				{
					newSize = _MaxValueCount - _MaxValueCountWindowSize;
					
					newArray = new double[newSize];
					
					Array.Copy(_Values, _Values.Length - newSize, newArray, 0, newSize);
					
					_Values = newArray;
				}
			}
		}
		
		/// <summary>
		/// Divides the smaller value by the larger, takes the magnitude, clamps it to 0 to 1 and
		/// returns 1 minus that. For example, 2 and 4 give 0.5, 1 and 100 give 0.99, and equal
		/// values give 0.
		/// </summary>
		protected static float GetPercentChange(double val1, double val2)
		{
			double smallVal;
			double bigVal;
			float percent;
			
			if (val1 == val2)
				return 0;
			else if (val1 < val2)
			{
				smallVal = val1;
				bigVal = val2;
			}
			else
			{
				bigVal = val1;
				smallVal = val2;
			}

			// I know this looks weird, but it works for results from 0 to 1 (where 0 is no confidence and 1 is complete confidence).
			percent = (float)System.Math.Abs(smallVal / bigVal);
			if (percent < 0)
				percent = 0;
			
			if (percent > 1)
				percent = 1;

			return 1 - percent;
		}
		
		/// <summary>
		/// Uses the array held at call time; adds and trims swap in a new array rather than
		/// changing that one.
		/// </summary>
		public double GetMedianValue()
		{
			return GetMedianValue(_Values);
		}
		
		/// <summary>
		/// The input is copied before sorting so the caller's array keeps its order. An even count
		/// gives the mean of the two middle values: 1.5 and 2.5 give 2.
		/// </summary>
		public double GetMedianValue(double[] values)
		{
			double retVal = 0;
			double[] sortedArray;
			
			if (values.Length == 0)
				return _DefaultValue;
			else if (values.Length == 1)
				return values[0];
			else
			{
				sortedArray = new double[values.Length];
				
				Array.Copy(values, sortedArray, values.Length);
				
				Array.Sort(sortedArray);
				
				if (sortedArray.Length % 2 == 1)
				{
					// With an odd count, five values give midpoint index 2.
					int midpoint = (sortedArray.Length-1) / 2;
					
					retVal = sortedArray[midpoint];
				}
				else
				{
					int firstMid = (sortedArray.Length / 2) - 1;
					int secondMid = firstMid+1;
					
					retVal = (sortedArray[firstMid] + sortedArray[secondMid]) / 2;
				}

				return retVal;
			}
		}
		
		public double GetAverageValue()
		{
			return GetAverageValue(_Values);
		}
		
		/// <summary>
		/// An empty array gives DefaultValue and one value gives itself; otherwise the result is
		/// the sum over the count, so 2, 4 and 9 give 5.
		/// </summary>
		public double GetAverageValue(double[] values)
		{
			double retVal = 0;
			
			if (values.Length == 0)
				return _DefaultValue;
			else if (values.Length == 1)
				return values[0];
			else
			{
				foreach (double d in values)
				{
					retVal += d;
				}
				
				retVal /= values.Length;

				return retVal;
			}
		}
		
		/// <summary>
		/// Divides by 1000 while the value is still above 1000, up to eight times, and keeps the
		/// last suffix: 2,500,000 gives 2.5 MB. A value of 1000 or less gets no unit at all.
		/// </summary>
		public static string GetValueAsBytesInPowerOfTenStringFormat(double value)
		{
			double a = value;
			string b = "";
			
			if (a > 1000) {a /= 1000; b = " KB";}
            if (a > 1000) {a /= 1000; b = " MB";}
            if (a > 1000) {a /= 1000; b = " GB";}
            if (a > 1000) {a /= 1000; b = " TB";}
            if (a > 1000) {a /= 1000; b = " PB";}
            if (a > 1000) {a /= 1000; b = " EB";}
            if (a > 1000) {a /= 1000; b = " ZB";}
            if (a > 1000) {a /= 1000; b = " YB";}
			
			return GetDecimalValueAsString(a) + b;
		}
		
		/// <summary>
		/// Same steps with 1024 and binary suffixes, but values up to 1024 keep the Bytes suffix:
		/// 1536 gives 1.5 KiB and 1024 gives 1024 Bytes.
		/// </summary>
		public static string GetValueAsBytesInPowerOfTwoStringFormat(double value)
		{
			double a = value;
			string b = " Bytes";
			
			if (a > 1024) {a /= 1024; b = " KiB";}
            if (a > 1024) {a /= 1024; b = " MiB";}
            if (a > 1024) {a /= 1024; b = " GiB";}
            if (a > 1024) {a /= 1024; b = " TiB";}
            if (a > 1024) {a /= 1024; b = " PiB";}
            if (a > 1024) {a /= 1024; b = " EiB";}
            if (a > 1024) {a /= 1024; b = " ZiB";}
            if (a > 1024) {a /= 1024; b = " YiB";}
			
			return GetDecimalValueAsString(a) + b;
		}
		
		/// <summary>
		/// Below 10, at most one decimal is shown, so 1.5 stays 1.5 and 2.0 becomes 2. From 10 up,
		/// the value is rounded to a whole number, so 12.6 becomes 13. The current culture's
		/// decimal separator is used.
		/// </summary>
		protected static string GetDecimalValueAsString(double d)
		{
			if (d < 10)
				return string.Format("{0:0.#}", d);
			else
				return string.Format("{0:0}", d);
		}
	}
}
