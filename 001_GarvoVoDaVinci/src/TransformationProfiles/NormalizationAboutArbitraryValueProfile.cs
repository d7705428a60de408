using System.Text;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci.TransformationProfiles
{
	/// <summary>
	/// Normalizes the object about a centre point of the input data into the output bounds,
	/// optionally treating the values above and below the centre independently. The stance and
	/// its settings are those of NormalizationProfile.
	/// </summary>
	public class NormalizationAboutArbitraryValueProfile : NormalizationProfile
	{
		public float InputCenterPoint = 0.0f;
		public bool NormalizeUpperAndLowerIndependently = false;
		public float OutputLowerBound = 0.0f;
		public float OutputUpperBound = 1.0f;

		public override string WrapScriptObjectInTransformationCode(string scriptObject)
		{
			StringBuilder sb = new StringBuilder("normalizeabout(");
			sb.Append(scriptObject);
			sb.Append(", center = ");
			sb.Append(FormatConverter.FloatToString(InputCenterPoint));
			sb.Append(", independent = ");
			sb.Append(NormalizeUpperAndLowerIndependently ? "1" : "0");
			sb.Append(", lbound = ");
			sb.Append(FormatConverter.FloatToString(OutputLowerBound));
			sb.Append(", ubound = ");
			sb.Append(FormatConverter.FloatToString(OutputUpperBound));
			// The aggressive settings are passed only in the aggressive stance, as the plain
			// normalization does.
			if (Stance == NormalizationStance.Aggressive)
			{
				sb.Append(", steps = ");
				sb.Append(FormatConverter.IntToString(QuantizationStepCount));
				sb.Append(", backlash = ");
				sb.Append(FormatConverter.IntToString(Backlash));
				sb.Append(", threshold = ");
				sb.Append(FormatConverter.FloatToString(Threshold));
				sb.Append(", threshrepeat = ");
				sb.Append(FormatConverter.IntToString(ThresholdRepetitions));
				sb.Append(", searchwidth = ");
				sb.Append(FormatConverter.IntToString(SearchWidth));
			}
			sb.Append(")");
			return sb.ToString();
		}

		public override string GetProfileTypeName()
		{
			return "Normalization About Arbitrary Value";
		}
	}
}
