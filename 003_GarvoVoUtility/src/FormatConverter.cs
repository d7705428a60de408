/*
 * Converts between numbers and text. Each string parser tries the same text under the invariant,
 * default, en-US, current, current UI and installed UI cultures in turn. It returns the first
 * success and throws FormatException only when every attempt fails. The value formatters write
 * with the invariant culture, so their text does not depend on the machine's settings.
 */
using System;
using System.Globalization;

namespace GarvoVo.Utility
{
	public class FormatConverter
	{
		#region String Conversions

		public static float StringToFloat(string value)
		{
			float convertedValue = (float)0.0;

			// Invariant parsing comes first and treats ',' as a group separator, so "1,5" parses
			// here as 15 and the comma-decimal cultures tried later never see it.
			try
			{
				convertedValue = float.Parse(value, NumberFormatInfo.InvariantInfo);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				convertedValue = float.Parse(value);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				// If en-US cannot be created, that exception is caught like a parse failure and
				// the next culture is tried.
				CultureInfo cultureInfo = new CultureInfo("en-US");
				convertedValue = float.Parse(value, cultureInfo);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				convertedValue = float.Parse(value, CultureInfo.CurrentCulture);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				convertedValue = float.Parse(value, CultureInfo.CurrentUICulture);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				convertedValue = float.Parse(value, CultureInfo.InstalledUICulture);
				return convertedValue;
			}
			catch (Exception)
			{
			}

			// A null string also ends here, since each attempt's exception is swallowed, and the
			// message then shows empty quotes.
			throw new FormatException("Could not convert the string '" + value + "' to a floating-point number.");
		}

		/// <summary>
		/// Same order and "1,5" behaviour as StringToFloat, with double range and precision.
		/// </summary>
		public static double StringToDouble(string value)
		{
			double convertedValue = 0.0;

			try
			{
				convertedValue = double.Parse(value, NumberFormatInfo.InvariantInfo);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				convertedValue = double.Parse(value);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				CultureInfo cultureInfo = new CultureInfo("en-US");
				convertedValue = double.Parse(value, cultureInfo);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				convertedValue = double.Parse(value, CultureInfo.CurrentCulture);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				convertedValue = double.Parse(value, CultureInfo.CurrentUICulture);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				convertedValue = double.Parse(value, CultureInfo.InstalledUICulture);
				return convertedValue;
			}
			catch (Exception)
			{
			}

			throw new FormatException("Could not convert the string '" + value + "' to a double-precision floating-point number.");
		}
		
		/// <summary>
		/// Every int.Parse below uses the integer style, which allows no group separator or decimal
		/// point, so "1,000" or "2.0" fails under all six cultures.
		/// </summary>
		public static int StringToInt(string value)
		{
			int convertedValue = (int)0;

			try
			{
				convertedValue = int.Parse(value, NumberFormatInfo.InvariantInfo);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				convertedValue = int.Parse(value);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				CultureInfo cultureInfo = new CultureInfo("en-US");
				convertedValue = int.Parse(value, cultureInfo);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				convertedValue = int.Parse(value, CultureInfo.CurrentCulture);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				convertedValue = int.Parse(value, CultureInfo.CurrentUICulture);
				return convertedValue;
			}
			catch (Exception)
			{
			}
			try
			{
				convertedValue = int.Parse(value, CultureInfo.InstalledUICulture);
				return convertedValue;
			}
			catch (Exception)
			{
			}

			throw new FormatException("Could not convert the string '" + value + "' to an integer.");
		}

		#endregion

		#region Value conversions

		/// <summary>
		/// Formatting with the invariant culture writes '.' as the decimal separator, so float and
		/// double text from here parses on the first attempt of the parsers above.
		/// </summary>
		public static string FloatToString(float value)
		{
			return value.ToString(NumberFormatInfo.InvariantInfo);
		}

		public static string DoubleToString(double value)
		{
			return value.ToString(NumberFormatInfo.InvariantInfo);
		}

		public static string ShortToString(short value)
		{
			return value.ToString(NumberFormatInfo.InvariantInfo);
		}

		public static string IntToString(int value)
		{
			return value.ToString(NumberFormatInfo.InvariantInfo);
		}

		public static string LongToString(long value)
		{
			return value.ToString(NumberFormatInfo.InvariantInfo);
		}

		public static string UShortToString(ushort value)
		{
			return value.ToString(NumberFormatInfo.InvariantInfo);
		}

		public static string UIntToString(uint value)
		{
			return value.ToString(NumberFormatInfo.InvariantInfo);
		}

		public static string ULongToString(ulong value)
		{
			return value.ToString(NumberFormatInfo.InvariantInfo);
		}

		#endregion

	}
}
