namespace GarvoVo.DaVinci.TransformationProfiles
{
	/// <summary>
	/// Replaces each value of the object with its absolute value.
	/// </summary>
	public class AbsoluteValueProfile : TransformationProfile
	{
		public override string WrapScriptObjectInTransformationCode(string scriptObject)
		{
			return "abs(" + scriptObject + ")";
		}

		public override string GetProfileTypeName()
		{
			return "Absolute Value";
		}
	}
}
