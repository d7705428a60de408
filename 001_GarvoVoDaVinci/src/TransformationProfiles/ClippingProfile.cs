using System.Text;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci.TransformationProfiles
{
	/// <summary>
	/// Clips the values of the object to a lower bound, an upper bound or both.
	/// </summary>
	public class ClippingProfile : TransformationProfile
	{
		public bool ClipInputDataLower = false;
		public float ClipInputDataLowerValue = 0.0f;
		public bool ClipInputDataUpper = false;
		public float ClipInputDataUpperValue = 1.0f;

		public override string WrapScriptObjectInTransformationCode(string scriptObject)
		{
			// With neither bound enabled the object is returned unwrapped.
			if (!ClipInputDataLower && !ClipInputDataUpper)
			{
				return scriptObject;
			}
			StringBuilder sb = new StringBuilder("clip(");
			sb.Append(scriptObject);
			if (ClipInputDataLower)
			{
				sb.Append(", lower = ");
				sb.Append(FormatConverter.FloatToString(ClipInputDataLowerValue));
			}
			if (ClipInputDataUpper)
			{
				sb.Append(", upper = ");
				sb.Append(FormatConverter.FloatToString(ClipInputDataUpperValue));
			}
			sb.Append(")");
			return sb.ToString();
		}

		public override string GetProfileTypeName()
		{
			return "Clipping";
		}
	}
}
