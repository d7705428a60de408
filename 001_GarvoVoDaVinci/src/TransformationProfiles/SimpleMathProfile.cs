using GarvoVo.Utility;
namespace GarvoVo.DaVinci.TransformationProfiles
{
	/// <summary>
	/// Parent class container class, representing a
	/// transformation of an image using basic arithmetic.
	/// </summary>
	public class SimpleMathProfile : TransformationProfile
	{
		/// <summary>
		/// A storage variable for the quantitative part of
		/// the transformation.
		/// </summary>
		protected float _Amount;
		/// <summary>
		/// The quantitative part of the transformation. This
		/// is the number to factor the transformation by.
		/// </summary>
		public float Amount
		{
			get { return _Amount; }
			set { _Amount = value; }
		}
		/// <summary>
		/// Constructs a new instance of the
		/// <see cref="SimpleMathProfile" /> class.
		/// </summary>
		public SimpleMathProfile():base()
		{
			// The default amount is 0, so a multiplication profile that is never configured
			// produces an expression that multiplies the object by zero.
			Amount = 0.0f;
		}
	}
}
