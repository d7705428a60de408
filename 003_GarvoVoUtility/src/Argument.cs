/*
 * Wraps an argument containing a space in double quotes, adding only whichever end quote is
 * missing; text without a space comes back unchanged.
 */
using System;

namespace GarvoVo.Utility
{
	public class Argument
	{
		public static string QuoteArgumentIfNecessary(string argument)
		{
			string quotedArg = argument;
            if (quotedArg.Contains(" "))
            {
                if (quotedArg.Substring(0, 1) != "\"") quotedArg = @"""" + quotedArg;
                if (quotedArg.Substring(quotedArg.Length - 1, 1) != "\"") quotedArg += @"""";
            }

			return quotedArg;
		}
	}
}
