/*
 * Describes how pairs of channels are combined into calculated channels by ratio, difference or
 * normalized difference, and turns that choice into script text and a generated name.
 * GetCalculatedPermutationScriptCode and GetCalculatedPermutationName take the same two channel
 * names. The first wraps each name in the input transformations and substitutes it into an
 * expression template, while the second only joins the names around a separator. Two static
 * helpers convert between the method enum and text. The remaining members are plain settings whose
 * defaults are fixed by the constructor.
 */
using System;
using System.Text;

namespace GarvoVo.DaVinci
{
	public class CalculatedChannelCombinationConfig
	{
		protected string _CombinationConfigName;
		protected CalculatedChannelCombinationMethod _CombineMethod;
		protected TransformationProfileCollection _InputTransformations;
		protected TransformationProfileCollection _OutputTransformations;
		protected int _MaxRecursionDepth;
		protected bool _GenerateReciprocal;
		protected bool _UseAsLuminanceChannel;
		protected bool _UseAsStandardThreeChannelChannel;
		protected bool _GenerateThreeChannelSimilarMotion;
		protected bool _GenerateThreeChannelObliqueMotion;
		protected bool _GenerateThreeChannelOtherPermutations;
		protected bool _GenerateThreeChannelReciprocal;
		protected bool _UseThreeChannelPermuatationsInLumaColourImages;

		public string CombinationConfigName
		{
			get
			{
				return(this._CombinationConfigName);
			}
			set
			{
				this._CombinationConfigName = value;
			}
		}

		public CalculatedChannelCombinationMethod CombineMethod
		{
			get
			{
				return(this._CombineMethod);
			}
			set
			{
				this._CombineMethod = value;
			}
		}

		public TransformationProfileCollection InputTransformations
		{
			get
			{
				return(this._InputTransformations);
			}
			set
			{
				this._InputTransformations = value;
			}
		}

		public TransformationProfileCollection OutputTransformations
		{
			get
			{
				return(this._OutputTransformations);
			}
			set
			{
				this._OutputTransformations = value;
			}
		}

		public int MaxRecursionDepth
		{
			get
			{
				return(this._MaxRecursionDepth);
			}
			set
			{
				this._MaxRecursionDepth = value;
			}
		}

		public bool GenerateReciprocal
		{
			get
			{
				return (this._GenerateReciprocal);
			}
			set
			{
				this._GenerateReciprocal = value;
			}
		}

		public bool UseAsLuminanceChannel
		{
			get
			{
				return (this._UseAsLuminanceChannel);
			}
			set
			{
				this._UseAsLuminanceChannel = value;
			}
		}

		public bool UseAsStandardThreeChannelChannel
		{
			get
			{
				return (this._UseAsStandardThreeChannelChannel);
			}
			set
			{
				this._UseAsStandardThreeChannelChannel = value;
			}
		}

		public bool GenerateThreeChannelSimilarMotion
		{
			get
			{
				return(this._GenerateThreeChannelSimilarMotion);
			}
			set
			{
				this._GenerateThreeChannelSimilarMotion = value;
			}
		}

		public bool GenerateThreeChannelObliqueMotion
		{
			get
			{
				return(this._GenerateThreeChannelObliqueMotion);
			}
			set
			{
				this._GenerateThreeChannelObliqueMotion = value;
			}
		}

		public bool GenerateThreeChannelOtherPermutations
		{
			get
			{
				return(this._GenerateThreeChannelOtherPermutations);
			}
			set
			{
				this._GenerateThreeChannelOtherPermutations = value;
			}
		}

		public bool GenerateThreeChannelReciprocal
		{
			get
			{
				return(this._GenerateThreeChannelReciprocal);
			}
			set
			{
				this._GenerateThreeChannelReciprocal = value;
			}
		}

		public bool UseThreeChannelPermuatationsInLumaColourImages
		{
			get
			{
				return(this._UseThreeChannelPermuatationsInLumaColourImages);
			}
			set
			{
				this._UseThreeChannelPermuatationsInLumaColourImages = value;
			}
		}

		/// <summary>
		/// Each new instance starts with its own pair of empty transformation collections.
		/// Recursion depth starts at 1, and UseThreeChannelPermuatationsInLumaColourImages is the
		/// only flag that starts true.
		/// </summary>
		public CalculatedChannelCombinationConfig()
		{
			this.CombinationConfigName = "";
			this._MaxRecursionDepth = 1;
			this._GenerateReciprocal = false;
			this.InputTransformations = new TransformationProfileCollection();
			this.OutputTransformations = new TransformationProfileCollection();
			this._UseAsLuminanceChannel = false;
			this._UseAsStandardThreeChannelChannel = false;
			this.GenerateThreeChannelSimilarMotion = false;
			this.GenerateThreeChannelObliqueMotion = false;
			this.GenerateThreeChannelOtherPermutations = false;
			this.GenerateThreeChannelReciprocal = false;
			this.UseThreeChannelPermuatationsInLumaColourImages = true;
		}

		/// <summary>
		/// Builds an expression such as "= %ChannelByName:CHANNEL1% / %ChannelByName:CHANNEL2%" for
		/// Ratio, then replaces the placeholders with each channel name wrapped by
		/// InputTransformations, so both operands get the same transformations. A method without a
		/// template throws ArgumentException before any substitution happens.
		/// </summary>
		public string GetCalculatedPermutationScriptCode(string channel1Name, string channel2Name)
		{
			StringBuilder code = new StringBuilder();
			code.Append("= ");
			switch (this.CombineMethod)
			{
				case CalculatedChannelCombinationMethod.Ratio:
				{
					code.Append("%ChannelByName:CHANNEL1% / %ChannelByName:CHANNEL2%");
					break;
				}
				case CalculatedChannelCombinationMethod.Difference:
				{
					code.Append("%ChannelByName:CHANNEL1% - %ChannelByName:CHANNEL2%");
					break;
				}
				case CalculatedChannelCombinationMethod.NormalizedDifference:
				{
					code.Append("ndi(%ChannelByName:CHANNEL1%, %ChannelByName:CHANNEL2%)");
					break;
				}
				default:
				{
					throw(new ArgumentException("The band combination method '" + this.CombineMethod.ToString() + "' is not supported by this function."));
				}
			}
			string ndiCommand = code.ToString();
			// Removes line breaks from the assembled template text only; the transformation code
			// substituted afterwards does not pass through this step.
			ndiCommand = ndiCommand.Replace(Environment.NewLine, "");
			// CHANNEL1 is replaced before CHANNEL2, so if the wrapped first name itself contains
			// the text CHANNEL2, that text is also replaced in the next step.
			ndiCommand = ndiCommand.Replace("CHANNEL1", this.InputTransformations.WrapScriptObjectInTransformationCode(channel1Name));
			ndiCommand = ndiCommand.Replace("CHANNEL2", this.InputTransformations.WrapScriptObjectInTransformationCode(channel2Name));
			return (ndiCommand);
		}

		/// <summary>
		/// Joins the config name, "-", the first channel name, a method-specific separator and the
		/// second channel name, with each channel name passed through WrapNameComponentIfComplex.
		/// For a config named "NDI" using Ratio, with names "b5" and "b4" that the wrapper leaves
		/// unchanged, the result is "NDI-b5_To_b4". Difference and NormalizedDifference both use
		/// "-". An unlisted method adds no separator and does not throw.
		/// </summary>
		public string GetCalculatedPermutationName(string channel1Name, string channel2Name)
		{
			StringBuilder nameCode = new StringBuilder();
			nameCode.Append(this.CombinationConfigName);
			nameCode.Append("-");
			nameCode.Append(OutputImage.WrapNameComponentIfComplex(channel1Name));
			switch (this.CombineMethod)
			{
				case CalculatedChannelCombinationMethod.Ratio:
					{
						nameCode.Append("_To_");
						break;
					}
				case CalculatedChannelCombinationMethod.Difference:
					{
						nameCode.Append("-");
						break;
					}
				case CalculatedChannelCombinationMethod.NormalizedDifference:
					{
						nameCode.Append("-");
						break;
					}
			}
			nameCode.Append(OutputImage.WrapNameComponentIfComplex(channel2Name));
			return (nameCode.ToString());
		}

		/// <summary>
		/// Trims and lower-cases the text before matching, so " Ratio " and "NormalizedDifference"
		/// are accepted. Any other text throws ArgumentException, and a null argument fails on
		/// Trim.
		/// </summary>
		public static CalculatedChannelCombinationMethod CalculatedChannelCombinationMethodFromString(string methodName)
		{
			string lowerMethodName = methodName.Trim().ToLower();
			switch (lowerMethodName)
			{
				case "ratio"                 : return (CalculatedChannelCombinationMethod.Ratio               );
				case "difference"            : return (CalculatedChannelCombinationMethod.Difference          );
				case "normalizeddifference"  : return (CalculatedChannelCombinationMethod.NormalizedDifference );
			}
			throw (new ArgumentException("Unable to convert the string '" + methodName + "' to a recognized CalculatedChannelCombinationMethod."));
		}

		/// <summary>
		/// Returns lower-case text for the three known methods and the enum's own ToString for any
		/// other value. The text for NormalizedDifference contains a space, so
		/// CalculatedChannelCombinationMethodFromString does not accept it back.
		/// </summary>
		public static string GetCalculatedChannelCombinationMethodName(CalculatedChannelCombinationMethod method)
		{
			switch (method)
			{
				case CalculatedChannelCombinationMethod.Ratio: return("ratio");
				case CalculatedChannelCombinationMethod.Difference: return("difference");
				case CalculatedChannelCombinationMethod.NormalizedDifference: return("normalized difference");
			}
			return (method.ToString());
		}
	}
}
