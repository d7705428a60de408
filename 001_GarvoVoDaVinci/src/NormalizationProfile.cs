/*
 * Describes a normalization step applied to a script object and emits the script call for it.
 * Standard stance emits a bare normalize call. Aggressive emits anormalize with the quantization
 * steps, backlash, threshold, threshold repetitions and search width as named arguments. Each
 * numeric setter rejects out-of-range values with ArgumentOutOfRangeException. The constructor
 * goes through those setters, so its defaults are checked too.
 */
using System;
using System.Text;
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	public class NormalizationProfile : TransformationProfile
	{
		public enum NormalizationStance
		{
			Standard,
			Aggressive,
		}

		protected NormalizationProfile.NormalizationStance _Stance;
		protected int _QuantizationStepCount;
		protected float _Threshold;
		protected int _ThresholdRepetitions;
		protected int _SearchWidth;
		protected int _Backlash;

		public NormalizationProfile.NormalizationStance Stance
		{
			get
			{
				return (this._Stance);
			}
			set
			{
				this._Stance = value;
			}
		}

		public int QuantizationStepCount
		{
			get
			{
				return (this._QuantizationStepCount);
			}
			set
			{
				if (value < 3)
				{
					throw (new ArgumentOutOfRangeException("The quantization step count must be a positive integer of 3 or greater. Low values are unlikely to yield useful results."));
				}
				this._QuantizationStepCount = value;
			}
		}

		public float Threshold
		{
			get
			{
				return (this._Threshold);
			}
			// The accepted range is closed, so 0 and 1 themselves are valid thresholds.
			set
			{
				if (value < 0)
				{
					throw (new ArgumentOutOfRangeException("The threshold must be greater than or equal to zero."));
				}
				if (value > 1.0F)
				{
					throw (new ArgumentOutOfRangeException("The threshold must be less than or equal to one."));
				}
				this._Threshold = value;
			}
		}

		public int ThresholdRepetitions
		{
			get
			{
				return (this._ThresholdRepetitions);
			}
			set
			{
				if (value < 1)
				{
					throw (new ArgumentOutOfRangeException("The number of threshold repetitions must be a positive, non-zero integer."));
				}
				this._ThresholdRepetitions = value;
			}
		}

		public int SearchWidth
		{
			get
			{
				return (this._SearchWidth);
			}
			set
			{
				if (value < 1)
				{
					throw (new ArgumentOutOfRangeException("The search width must be a positive, non-zero integer."));
				}
				this._SearchWidth = value;
			}
		}

		public int Backlash
		{
			get
			{
				return (this._Backlash);
			}
			set
			{
				if (value < 0)
				{
					throw (new ArgumentOutOfRangeException("Backlash cannot be a negative number. Note: Forwardlash is not currently implemented."));
				}
				this._Backlash = value;
			}
		}

		/// <summary>
		/// The defaults pass every setter check: 100 steps, threshold 0.05, search width 5, three
		/// repetitions and backlash 1. Because they are assigned through the properties, changing a
		/// default to an invalid value makes construction throw.
		/// </summary>
		public NormalizationProfile()
		{
			this.Stance = NormalizationProfile.NormalizationStance.Standard;
			this.QuantizationStepCount = 100;
			this.Threshold = 0.05F;
			this.SearchWidth = 5;
			this.ThresholdRepetitions = 3;
			this.Backlash = 1;
		}

		/// <summary>
		/// Any stance other than Standard takes the aggressive branch. With the constructor
		/// defaults and Aggressive stance, an object x becomes "anormalize(x, steps = 100, backlash
		/// = 1, threshold = ..., threshrepeat = 3, searchwidth = 5)", with the threshold text
		/// coming from FormatConverter.FloatToString. Standard gives "normalize(x)" and ignores
		/// every numeric setting.
		/// </summary>
		public override string WrapScriptObjectInTransformationCode(string scriptObject)
		{
			StringBuilder commandBuilder = new StringBuilder();
			if (this.Stance == NormalizationProfile.NormalizationStance.Standard)
			{
				commandBuilder.Append("normalize(" + scriptObject);
			}
			else
			{
				commandBuilder.Append("anormalize(");
				commandBuilder.Append(scriptObject);
				commandBuilder.Append(", steps = ");
				commandBuilder.Append(FormatConverter.IntToString(this.QuantizationStepCount));
				commandBuilder.Append(", backlash = ");
				commandBuilder.Append(FormatConverter.IntToString(this.Backlash));
				commandBuilder.Append(", threshold = ");
				commandBuilder.Append(FormatConverter.FloatToString(this.Threshold));
				commandBuilder.Append(", threshrepeat = ");
				commandBuilder.Append(FormatConverter.IntToString(this.ThresholdRepetitions));
				commandBuilder.Append(", searchwidth = ");
				commandBuilder.Append(FormatConverter.IntToString(this.SearchWidth));
			}
			// Both branches share this closing parenthesis.
			commandBuilder.Append(")");
			return (commandBuilder.ToString());
		}

		/// <summary>
		/// Trims and lower-cases the text before matching, so " Aggressive " is accepted. Unknown
		/// text throws ArgumentException, and null fails on Trim.
		/// </summary>
		public static NormalizationProfile.NormalizationStance NormalizationStanceFromString(string stanceName)
		{
			string lowerStanceName = stanceName.Trim().ToLower();
			switch (lowerStanceName)
			{
				case "standard"  : return (NormalizationProfile.NormalizationStance.Standard);
				case "aggressive": return (NormalizationProfile.NormalizationStance.Aggressive);
			}
			throw (new ArgumentException("Unable to convert the string '" + stanceName + "' into a recognized NormalizationStance."));
		}

		public override string GetProfileTypeName()
		{
			return ("Normalization");
		}
	}
}
