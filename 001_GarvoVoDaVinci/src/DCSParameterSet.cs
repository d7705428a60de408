/*
 * Holds the settings for one DCS step: mode, colour space, section percentage, an ignore value and
 * a variance, plus two flags for where the result is used. The setters for the section percentage,
 * ignore value and variance raise NameRelatedValueChanged. The other setters and the constructor
 * change fields without raising it. Static helpers map exact strings to the mode and colour space
 * enums.
 */
using GarvoVo.Utility;

namespace GarvoVo.DaVinci
{
	public class DCSParameterSet
	{
		public const float DefaultRDCSSectionPercent = 1.0F;
		public const float DefaultIgnore = -32768.0F;
		public static float DefaultVariance
		{
			get
			{
				// (2 << 7) - 1 is 255, so the default variance is 50 / 255, about 0.196.
				return ((float)50.0 / (float)((2 << 7) - 1));
			}
		}
		public event NameRelatedValueChangedHandler NameRelatedValueChanged;
		protected DCSMode _Mode;
		protected DCSColourSpace _ColourSpace;
		protected float _RDCSSectionPercent;
		protected float _Ignore;
		protected float _Variance;
		protected bool _UseInStandardLumaColourImages;
		protected bool _UseInDCSEnhancedContrast;

		public DCSMode Mode
		{
			get
			{
				return (this._Mode);
			}
			set
			{
				this._Mode = value;
			}
		}

		public DCSColourSpace ColourSpace
		{
			get
			{
				return (this._ColourSpace);
			}
			set
			{
				this._ColourSpace = value;
			}
		}
		public float RDCSSectionPercent
		{
			get
			{
				return (this._RDCSSectionPercent);
			}
			set
			{
				// Clamps the value: zero or below becomes 0.01 and anything above 1.0 becomes 1.0.
				// So -5 gives 0.01 and 1.5 gives 1.0, while 0.005 is kept as is. The constructor
				// writes the field directly and skips this clamp.
				float newValue = value;
				if (newValue <= 0)
				{
					newValue = 0.01F;
				}
				if (newValue > 1.0F)
				{
					newValue = 1.0F;
				}
				this._RDCSSectionPercent = newValue;
				this.OnNameRelatedValueChanged(new NameRelatedValueChangedArgs());
			}
		}
		public float Ignore
		{
			get
			{
				return (this._Ignore);
			}
			set
			{
				this._Ignore = value;
				this.OnNameRelatedValueChanged(new NameRelatedValueChangedArgs());
			}
		}
		public float Variance
		{
			get
			{
				return (this._Variance);
			}
			set
			{
				this._Variance = value;
				this.OnNameRelatedValueChanged(new NameRelatedValueChangedArgs());
			}
		}
		public bool UseInStandardLumaColourImages
		{
			get
			{
				return (this._UseInStandardLumaColourImages);
			}
			set
			{
				this._UseInStandardLumaColourImages = value;
			}
		}
		public bool UseInDCSEnhancedContrast
		{
			get
			{
				return (this._UseInDCSEnhancedContrast);
			}
			set
			{
				this._UseInDCSEnhancedContrast = value;
			}
		}
		public DCSParameterSet(DCSMode mode, DCSColourSpace colourSpace, float rDCSSectionPercent, float ignore, float variance)
		{
			this._Mode = mode;
			this._ColourSpace = colourSpace;
			this._RDCSSectionPercent = rDCSSectionPercent;
			this._Ignore = ignore;
			this._Variance = variance;

			this._UseInStandardLumaColourImages = false;
			this._UseInDCSEnhancedContrast = false;
		}

		public DCSParameterSet() : this(DCSMode.Standard, DCSColourSpace.RGB, DefaultRDCSSectionPercent, DefaultIgnore, DefaultVariance)
		{
		}

		/// <summary>
		/// Raises the event only when at least one handler is attached; each raise passes a newly
		/// built NameRelatedValueChangedArgs.
		/// </summary>
		protected virtual void OnNameRelatedValueChanged(NameRelatedValueChangedArgs e)
		{
			if (this.NameRelatedValueChanged != null)
			{
				this.NameRelatedValueChanged(this, e);
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive with no trimming, unlike the enum helpers of the
		/// combination and normalization classes. A null or unknown string throws
		/// InvalidDataException.
		/// </summary>
		public static DCSMode DCSModeFromString(string modeName)
		{
			switch (modeName)
			{
				case "Standard": return (DCSMode.Standard);
				case "Running" : return (DCSMode.Running);
			}
			throw (new System.IO.InvalidDataException("The string '" + modeName + "' could not be converted to a DCS mode."));
		}

		/// <summary>
		/// Accepts only the six listed upper-case names exactly as written; "rgb" or " RGB" throws
		/// InvalidDataException.
		/// </summary>
		public static DCSColourSpace DCSColourSpaceFromString(string csName)
		{
			switch (csName)
			{
				case "RGB"  : return (DCSColourSpace.RGB );
				case "YUV"  : return (DCSColourSpace.YUV );
				case "HSY"  : return (DCSColourSpace.HSY );
				case "HSV"  : return (DCSColourSpace.HSV );
				case "HSL"  : return (DCSColourSpace.HSL );
				case "IHSL" : return (DCSColourSpace.IHSL);
			}
			throw (new System.IO.InvalidDataException("The string '" + csName + "' could not be converted to a DCS colourspace."));
		}
	}
}
