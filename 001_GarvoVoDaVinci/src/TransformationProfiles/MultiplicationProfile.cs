namespace GarvoVo.DaVinci.TransformationProfiles
{
	/// <summary>
	/// Container class, representing a multiplication
	/// transformation on an object in the script.
	/// </summary>
	public class MultiplicationProfile : SimpleMathProfile
	{
		/// <summary>
		/// Constructs a new instance of the
		/// <see cref="MultiplicationProfile" /> class.
		/// </summary>
		public MultiplicationProfile():base()
		{
		}
		/// <summary>
		/// Wraps the specified <paramref name="scriptObject" />
		/// in the code to multiply it by the specified
		/// instance's <see cref="SimpleMathProfile.Amount" />
		/// property.
		/// </summary>
		/// <returns>
		/// A string containing the code to create multiply
		/// the specified <paramref name="scriptObject" /> by
		/// the amount in the <see cref="SimpleMathProfile.Amount" />
		/// property of this instance.
		/// </returns>
		/// <seealso cref="SimpleMathProfile.WrapScriptObjectInTransformationCode" />
		public override string WrapScriptObjectInTransformationCode(
			string scriptObject)
		{
			// The parentheses keep the product grouped when profiles are nested. For example, an
			// Amount of 2.5 applied to "x" gives "(x * 2.5)", with the number formatted by
			// FormatConverter.
			return "(" + scriptObject + " * "
				+ GarvoVo.Utility.FormatConverter.FloatToString(
				Amount) + ")";
		}
		/// <summary>
		/// Returns the profile type name. This will
		/// identify the underlying type of this
		/// <see cref="TransformationProfile" />.
		/// </summary>
		/// <returns>
		/// One of the implemeted type names:
		/// Clipping, Colour, Contrast, Multiplication,
		/// Percentage Colour Clipping, Percentage Contrast
		/// Stretch, Standard Deviation Contrast Stretch.
		/// </returns>
		/// <seealso cref="TransformationProfile.GetProfileTypeName" />
		public override string GetProfileTypeName()
		{
			// This string identifies the profile type, so changing it changes how the profile type
			// is reported.
			return "Multiplication";
		}
	}
}
