using GarvoVo.Utility;

namespace GarvoVo.DaVinci.TransformationProfiles
{
	/// <summary>
	/// Arithmetic transform that raises the original band to a specified floating point value.
	/// </summary>
	public class ExponentProfile : SimpleMathProfile
	{
		public ExponentProfile()
			: base()
		{
		}

		public override string WrapScriptObjectInTransformationCode(string scriptObject)
		{
			// The whole pow call is wrapped in parentheses, so the result can be nested inside a
			// larger script expression without changing the order of operations.
			return "(pow(" + scriptObject + ", " + FormatConverter.FloatToString(Amount) + "))";
		}

		public override string GetProfileTypeName()
		{
			return "Exponent";
		}
	}
}
