using System;
using System.Collections.Generic;

namespace GarvoVo.Utility
{
	/// <summary>
	/// Orders objects by the value of one property, read through its PropertyDescriptor, so it can
	/// sort list items by a column chosen at run time.
	/// </summary>
	public class GenericObjectComparer : System.Collections.IComparer
	{
		public GenericObjectComparer(System.ComponentModel.PropertyDescriptor sortProperty, System.ComponentModel.ListSortDirection sortDirection)
		{
			_SortProperty = sortProperty;
			_SortDirection = sortDirection;
		}
		
		public int Compare(object x, object y)
		{
			int returnValue = 0;
						
			// Enum values are cast to int and compared, so an enum with a different underlying
			// type, such as long or byte, makes the cast throw.
			if (_SortProperty.PropertyType.IsEnum)
			{
				returnValue = ((int)_SortProperty.GetValue(x)).CompareTo((int)_SortProperty.GetValue(y));
			}
			else if (_SortProperty.PropertyType == typeof(int))
			{
				returnValue = ((int)_SortProperty.GetValue(x)).CompareTo((int)_SortProperty.GetValue(y));
			}
			else if (_SortProperty.PropertyType == typeof(string))
			{
				// A null string sorts before any non-null string, and two nulls compare equal.
				returnValue = string.Compare((string)_SortProperty.GetValue(x), (string)_SortProperty.GetValue(y));
			}
			else if (_SortProperty.PropertyType == typeof(bool))
			{
				int xValue = 0,
					yValue = 0;

				// false maps to 0 and true to 1, so false sorts first when ascending.
				if ((bool)_SortProperty.GetValue(x)) xValue = 1;
				if ((bool)_SortProperty.GetValue(y)) yValue = 1;

				returnValue = xValue - yValue;
			}
			else if (_SortProperty.PropertyType == typeof(DateTime))
			{
				returnValue = DateTime.Compare((DateTime)_SortProperty.GetValue(x), (DateTime)_SortProperty.GetValue(y));
			}
			else
			{
				// Values that have an order of their own, such as numbers, are compared by it; any
				// other type by its ToString text. A null value sorts first.
				object xValue = _SortProperty.GetValue(x),
					yValue = _SortProperty.GetValue(y);

				if (xValue is IComparable || yValue is IComparable)
					returnValue = System.Collections.Comparer.Default.Compare(xValue, yValue);
				else
					returnValue = string.Compare(Convert.ToString(xValue), Convert.ToString(yValue));
			}
			
			// Descending only flips the sign of the result, so equal items still compare as 0.
			if (_SortDirection == System.ComponentModel.ListSortDirection.Descending)
				returnValue = -returnValue;

			return returnValue;
		}

		protected System.ComponentModel.PropertyDescriptor _SortProperty;

		protected System.ComponentModel.ListSortDirection _SortDirection;
	}
}
