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
						
			// Enum values are cast to int and subtracted, so an enum with a different underlying
			// type, such as long or byte, makes the cast throw.
			if (_SortProperty.PropertyType.IsEnum)
			{
				returnValue = (int)_SortProperty.GetValue(x) - (int)_SortProperty.GetValue(y);
			}
			else if (_SortProperty.PropertyType == typeof(int))
			{
				returnValue = (int)_SortProperty.GetValue(x) - (int)_SortProperty.GetValue(y);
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
				// Any other type is compared by its ToString text, so 10 sorts before 9. GetValue
				// returning null throws here.
				returnValue = string.Compare(_SortProperty.GetValue(x).ToString(), _SortProperty.GetValue(y).ToString());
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
