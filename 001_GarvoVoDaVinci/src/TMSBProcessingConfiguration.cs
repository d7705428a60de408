/*
 * Holds the settings for one processing run: arrays of configuration objects for combined,
 * statistical, custom and calculated channels, three-channel images, tints, gradients and DCS
 * types, plus boolean switches choosing which kinds of image to generate. The constructor gives
 * every array an empty value and sets the switch defaults. The Add methods grow an array by one
 * with Array.Resize and put the new entry at the end, and two of them reject duplicates by combine
 * method or by cube name. Only the unrestricted-permutations setter changes another setting.
 */
using System;

namespace GarvoVo.DaVinci
{
    public class TMSBProcessingConfiguration
    {
        #region Processing Parameters

        /// <summary>
        /// Collection of script variables; the constructor creates an empty one.
        /// </summary>
        protected ScriptVariableCollection _ScriptVariables;
        public ScriptVariableCollection ScriptVariables
        {
            get { return _ScriptVariables; }
            set { _ScriptVariables = value; }
        }

        /// <summary>
        /// AddChannelCombinationMethod keeps at most one entry per BandCombineMode, but assigning
        /// the property directly bypasses that check.
        /// </summary>
        protected CombinedBandConfig[] _ChannelCombinationMethods;
        public CombinedBandConfig[] ChannelCombinationMethods
        {
            get { return _ChannelCombinationMethods; }
            set { _ChannelCombinationMethods = value; }
        }
        
        /// <summary>
        /// Names are unique, ignoring case and surrounding spaces, only for entries added through
        /// AddStatisticalCubeConfiguration; the setter does not check.
        /// </summary>
        protected StatisticalCubeConfig[] _StatisticalGreyscaleCubeConfigurations;
        public StatisticalCubeConfig[] StatisticalGreyscaleCubeConfigurations
        {
            get { return _StatisticalGreyscaleCubeConfigurations; }
            set { _StatisticalGreyscaleCubeConfigurations = value; }
        }

        protected CustomGreyscaleChannelConfig[] _CustomGreyscaleChannelConfigurations;
        public CustomGreyscaleChannelConfig[] CustomGreyscaleChannelConfigurations
        {
            get { return _CustomGreyscaleChannelConfigurations; }
            set { _CustomGreyscaleChannelConfigurations = value; }
        }

        protected CalculatedChannelCombinationConfig[] _CalculatedChannelConfigurations;
        public CalculatedChannelCombinationConfig[] CalculatedChannelConfigurations
        {
            get { return _CalculatedChannelConfigurations; }
            set { _CalculatedChannelConfigurations = value; }
        }

        protected CustomThreeChannelImageConfig[] _CustomThreeChannelImageConfigurations;
        public CustomThreeChannelImageConfig[] CustomThreeChannelImageConfigurations
        {
            get { return _CustomThreeChannelImageConfigurations; }
            set { _CustomThreeChannelImageConfigurations = value; }
        }

        /// <summary>
        /// A public field rather than a property; the constructor gives it an empty collection.
        /// </summary>
        public TransformationProfileCollection ColourImageOutputTransformations;

        #region Tinting and Gradient Mapping

        /// <summary>
        /// Tints and gradients share the TintMapping type but are kept in separate arrays, each
        /// grown by its own Add method.
        /// </summary>
        protected TintMapping[] _TintMappings;
        public TintMapping[] TintMappings
        {
            get { return _TintMappings; }
            set { _TintMappings = value; }
        }

        protected TintMapping[] _GradientMappings;
        public TintMapping[] GradientMappings
        {
            get { return _GradientMappings; }
            set { _GradientMappings = value; }
        }

        #endregion

        #region Image Generation Flags

        /// <summary>
        /// The constructor turns every one of these generation switches on, apart from the two
        /// statistical permutation switches.
        /// </summary>
        protected bool _GenerateStatisticalImageThreeChannelPermutations;
        protected bool _GenerateStatisticalImageThreeChannelPermutationsUnrestricted;
        protected bool _GenerateStatisticalChannels;
        protected bool _GenerateCalculatedChannels;
        protected bool _GenerateCustomChannels;
        protected bool _GenerateTintedImages;
        protected bool _GenerateGradientImages;
        protected bool _GenerateThreeChannelImages;
        protected bool _GenerateStandardThreeChannelImages;
        protected bool _GenerateCustomThreeChannelImages;
        protected bool _GenerateCalculatedThreeChannelImages;
        protected bool _GenerateLumaColourImages;
        protected bool _GenerateDCSImages;

        public bool GenerateStatisticalChannels
        {
            get { return _GenerateStatisticalChannels; }
            set { _GenerateStatisticalChannels = value; }
        }

        public bool GenerateCalculatedChannels
        {
            get { return _GenerateCalculatedChannels; }
            set { _GenerateCalculatedChannels = value; }
        }

        public bool GenerateCustomChannels
        {
            get { return _GenerateCustomChannels; }
            set { _GenerateCustomChannels = value; }
        }

        public bool GenerateTintedImages
        {
            get { return _GenerateTintedImages; }
            set { _GenerateTintedImages = value; }
        }

        public bool GenerateGradientImages
        {
            get { return _GenerateGradientImages; }
            set { _GenerateGradientImages = value; }
        }

        public bool GenerateThreeChannelImages
        {
            get { return _GenerateThreeChannelImages; }
            set { _GenerateThreeChannelImages = value; }
        }

        public bool GenerateStandardThreeChannelImages
        {
            get { return _GenerateStandardThreeChannelImages; }
            set { _GenerateStandardThreeChannelImages = value; }
        }

        public bool GenerateCustomThreeChannelImages
        {
            get { return _GenerateCustomThreeChannelImages; }
            set { _GenerateCustomThreeChannelImages = value; }
        }

        public bool GenerateCalculatedThreeChannelImages
        {
            get { return _GenerateCalculatedThreeChannelImages; }
            set { _GenerateCalculatedThreeChannelImages = value; }
        }

        public bool GenerateLumaColourImages
        {
            get { return _GenerateLumaColourImages; }
            set { _GenerateLumaColourImages = value; }
        }

        public bool GenerateDCSImages
        {
            get { return _GenerateDCSImages; }
            set { _GenerateDCSImages = value; }
        }

        public bool GenerateStatisticalImageThreeChannelPermutations
        {
            get { return _GenerateStatisticalImageThreeChannelPermutations; }
            set { _GenerateStatisticalImageThreeChannelPermutations = value; }
        }

        public bool GenerateStatisticalImageThreeChannelPermutationsUnrestricted
        {
            get { return _GenerateStatisticalImageThreeChannelPermutationsUnrestricted; }
            set 
            { 
                // Unrestricted permutations also turn on the statistical permutations themselves.
                _GenerateStatisticalImageThreeChannelPermutationsUnrestricted = value;
                // Only true is passed on; assigning false leaves
                // GenerateStatisticalImageThreeChannelPermutations as it was, so turning both off
                // takes two assignments.
                if (_GenerateStatisticalImageThreeChannelPermutationsUnrestricted == true)
                {
                    GenerateStatisticalImageThreeChannelPermutations = true;
                }
            }
        }
        
        /// <summary>
        /// Every luma colour variation source starts as false in the constructor.
        /// </summary>
        protected bool _GenerateLumaColourVariationsFromIndividualBands;
        protected bool _GenerateLumaColourVariationsFromCombinedChannels;
        protected bool _GenerateLumaColourVariationsFromStatisticalChannels;
        protected bool _GenerateLumaColourVariationsFromThreeChannelImages;
        protected bool _GenerateLumaColourVariationsFromCustomThreeChannelImages;
        protected bool _GenerateLumaColourVariationsFromTintedImages;
        protected bool _GenerateLumaColourVariationsFromGradientMappedImages;
        protected bool _GenerateLumaColourVariationsFromDCSImages;
        
        public bool GenerateLumaColourVariationsFromIndividualBands
        {
            get { return _GenerateLumaColourVariationsFromIndividualBands; }
            set { _GenerateLumaColourVariationsFromIndividualBands = value; }
        }
        
        public bool GenerateLumaColourVariationsFromCombinedChannels
        {
            get { return _GenerateLumaColourVariationsFromCombinedChannels; }
            set { _GenerateLumaColourVariationsFromCombinedChannels = value; }
        }

        public bool GenerateLumaColourVariationsFromStatisticalChannels
        {
            get { return _GenerateLumaColourVariationsFromStatisticalChannels; }
            set { _GenerateLumaColourVariationsFromStatisticalChannels = value; }
        }

        public bool GenerateLumaColourVariationsFromThreeChannelImages
        {
            get { return _GenerateLumaColourVariationsFromThreeChannelImages; }
            set { _GenerateLumaColourVariationsFromThreeChannelImages = value; }
        }

        public bool GenerateLumaColourVariationsFromDCSImages
        {
            get { return _GenerateLumaColourVariationsFromDCSImages; }
            set { _GenerateLumaColourVariationsFromDCSImages = value; }
        }

        public bool GenerateLumaColourVariationsFromCustomThreeChannelImages
        {
            get { return _GenerateLumaColourVariationsFromCustomThreeChannelImages; }
            set { _GenerateLumaColourVariationsFromCustomThreeChannelImages = value; }
        }

        public bool GenerateLumaColourVariationsFromTintedImages
        {
            get { return _GenerateLumaColourVariationsFromTintedImages; }
            set { _GenerateLumaColourVariationsFromTintedImages = value; }
        }

        public bool GenerateLumaColourVariationsFromGradientMappedImages
        {
            get { return _GenerateLumaColourVariationsFromGradientMappedImages; }
            set { _GenerateLumaColourVariationsFromGradientMappedImages = value; }
        }

        /// <summary>
        /// The three DCS source switches start as false in the constructor.
        /// </summary>
        protected bool _GenerateDCSImagesFromIndividualChannels;
        protected bool _GenerateDCSImagesFromCombinedChannels;
        protected bool _GenerateDCSImagesFromCustomThreeChannelImages;
		/// <summary>
		/// Not assigned in the constructor, so it starts as false, the default for a bool field.
		/// </summary>
		protected bool _GenerateDCSEnhancedContrast;

        public bool GenerateDCSImagesFromIndividualChannels
        {
            get { return _GenerateDCSImagesFromIndividualChannels; }
            set { _GenerateDCSImagesFromIndividualChannels = value; }
        }

        public bool GenerateDCSImagesFromCombinedChannels
        {
            get { return _GenerateDCSImagesFromCombinedChannels; }
            set { _GenerateDCSImagesFromCombinedChannels = value; }
        }

        public bool GenerateDCSImagesFromCustomThreeChannelImages
        {
            get { return _GenerateDCSImagesFromCustomThreeChannelImages; }
            set { _GenerateDCSImagesFromCustomThreeChannelImages = value; }
        }
		
		public bool GenerateDCSEnhancedContrast
		{
		    get { return _GenerateDCSEnhancedContrast; }
		    set { _GenerateDCSEnhancedContrast = value; }
		}

		/// <summary>
		/// Starts empty and grows one entry per AddDCSType call.
		/// </summary>
		protected DCSParameterSet[] _DCSTypes;
		public DCSParameterSet[] DCSTypes
		{
			get { return _DCSTypes; }
			set { _DCSTypes = value; }
		}

        #endregion

        #endregion

        #region Constructors

        public TMSBProcessingConfiguration()
        {
            ScriptVariables = new ScriptVariableCollection();
            ColourImageOutputTransformations = new TransformationProfileCollection();
            ChannelCombinationMethods = new CombinedBandConfig[0];
            _StatisticalGreyscaleCubeConfigurations = new StatisticalCubeConfig[0];
            CalculatedChannelConfigurations = new CalculatedChannelCombinationConfig[0];
            CustomGreyscaleChannelConfigurations = new CustomGreyscaleChannelConfig[0];
            CustomThreeChannelImageConfigurations = new CustomThreeChannelImageConfig[0];
            _TintMappings = new TintMapping[0];
            _GradientMappings = new TintMapping[0];

            // The order matters here: setting Unrestricted to false after the permutations flag is
            // false keeps both off. Setting Unrestricted to true anywhere in this list would turn
            // the permutations flag back on as well.
            GenerateStatisticalImageThreeChannelPermutations = false;
            GenerateStatisticalImageThreeChannelPermutationsUnrestricted = false;
            GenerateStatisticalChannels = true;
            GenerateCalculatedChannels = true;
            GenerateCustomChannels = true;
            GenerateTintedImages = true;
            GenerateGradientImages = true;
            GenerateThreeChannelImages = true;
            GenerateStandardThreeChannelImages = true;
            GenerateCustomThreeChannelImages = true;
            GenerateCalculatedThreeChannelImages = true;
            GenerateLumaColourImages = true;
            GenerateDCSImages = true;

            _GenerateLumaColourVariationsFromIndividualBands = false;
            _GenerateLumaColourVariationsFromCombinedChannels = false;
            _GenerateLumaColourVariationsFromStatisticalChannels = false;
            _GenerateLumaColourVariationsFromThreeChannelImages = false;
            _GenerateLumaColourVariationsFromDCSImages = false;
            _GenerateLumaColourVariationsFromCustomThreeChannelImages = false;
            _GenerateLumaColourVariationsFromTintedImages = false;
            _GenerateLumaColourVariationsFromGradientMappedImages = false;

            _GenerateDCSImagesFromIndividualChannels = false;
            _GenerateDCSImagesFromCombinedChannels = false;
            _GenerateDCSImagesFromCustomThreeChannelImages = false;

            _DCSTypes = new DCSParameterSet[0];

            
        }

        #endregion

        /// <summary>
        /// A null or empty array is replaced by a new one-slot array; otherwise the array grows by
        /// one. Either way the new entry goes in the last slot, so adding to an array of length 2
        /// puts it at index 2.
        /// </summary>
        public void AddCustomGreyscaleChannelConfig(CustomGreyscaleChannelConfig newConfig)
        {
            if (CustomGreyscaleChannelConfigurations == null || CustomGreyscaleChannelConfigurations.Length == 0)
            {
                CustomGreyscaleChannelConfigurations = new CustomGreyscaleChannelConfig[1];
            }
            else
            {
                // Array.Resize makes a new array and copies the old entries into it, so any array
                // reference read from the property earlier keeps its old length.
                Array.Resize<CustomGreyscaleChannelConfig>(ref _CustomGreyscaleChannelConfigurations, _CustomGreyscaleChannelConfigurations.Length + 1);
            }

            CustomGreyscaleChannelConfigurations[CustomGreyscaleChannelConfigurations.Length - 1] = newConfig;
        }

        /// <summary>
        /// The duplicate check reads newConfig.BandCombineMode first, so a null newConfig throws
        /// before anything is added.
        /// </summary>
        public void AddChannelCombinationMethod(CombinedBandConfig newConfig)
        {
            
            if (CombinedBandConfig.ArrayContainsBandCombineMethod(ChannelCombinationMethods, newConfig.BandCombineMode))
            {
                throw new System.ArgumentException("An attempt was made to add an additional combined channel greyscale variation based on the '" + newConfig.BandCombineMode.ToString() + "' method. Multiple variations using the same combination method are not currently supported.");
            }

            // This needs a non-null array: the constructor supplies an empty one, but if the
            // property has been set to null, reading Length throws.
            Array.Resize<CombinedBandConfig>(ref _ChannelCombinationMethods, _ChannelCombinationMethods.Length + 1);
            ChannelCombinationMethods[ChannelCombinationMethods.Length - 1] = newConfig;
        }

        /// <summary>
        /// Names are compared after lower-casing and trimming, so " Cube A" and "cube a" count as
        /// the same and the second one is rejected with an ArgumentException.
        /// </summary>
        public void AddStatisticalCubeConfiguration(StatisticalCubeConfig newConfig)
        {
            foreach (StatisticalCubeConfig existingConfig in this.StatisticalGreyscaleCubeConfigurations)
            {
                if (existingConfig.CubeName.ToLower().Trim() == newConfig.CubeName.ToLower().Trim())
                {
                    throw new System.ArgumentException("An attempt was made to add multiple greyscale statistical cube configurations with the same cube name ('" + existingConfig.CubeName + "'). Names must be unique. Please rename one of the cubes in this configuration file.");
                }
            }

            // Like the other resizing Add methods without a null test, this needs the
            // constructor's empty array or a non-null array assigned later.
            Array.Resize<StatisticalCubeConfig>(ref _StatisticalGreyscaleCubeConfigurations, _StatisticalGreyscaleCubeConfigurations.Length + 1);
            _StatisticalGreyscaleCubeConfigurations[_StatisticalGreyscaleCubeConfigurations.Length - 1] = newConfig;
        }

        /// <summary>
        /// Same pattern as AddCustomGreyscaleChannelConfig: a null or empty array is replaced by
        /// one slot, and otherwise the array grows by one.
        /// </summary>
        public void AddCalculatedChannelConfiguration(CalculatedChannelCombinationConfig newConfig)
        {
            if (CalculatedChannelConfigurations == null || CalculatedChannelConfigurations.Length == 0)
            {
                CalculatedChannelConfigurations = new CalculatedChannelCombinationConfig[1];
            }
            else
            {
                Array.Resize<CalculatedChannelCombinationConfig>(ref _CalculatedChannelConfigurations, _CalculatedChannelConfigurations.Length + 1);
            }

            CalculatedChannelConfigurations[CalculatedChannelConfigurations.Length - 1] = newConfig;
        }

        /// <summary>
        /// Same null-or-empty handling as the other custom configuration Add methods, with the new
        /// entry stored in the last slot.
        /// </summary>
        public void AddCustomThreeChannelImageConfig(CustomThreeChannelImageConfig newConfig)
        {
            if (CustomThreeChannelImageConfigurations == null || CustomThreeChannelImageConfigurations.Length == 0)
            {
                CustomThreeChannelImageConfigurations = new CustomThreeChannelImageConfig[1];
            }
            else
            {
                Array.Resize<CustomThreeChannelImageConfig>(ref _CustomThreeChannelImageConfigurations, _CustomThreeChannelImageConfigurations.Length + 1);
            }

            CustomThreeChannelImageConfigurations[CustomThreeChannelImageConfigurations.Length - 1] = newConfig;
        }

        /// <summary>
        /// This method adds a new DCS type to this instance.
        /// </summary>
        /// <param name="mode">The mode to use with the new DCS type.</param>
        /// <param name="colourSpace">The colour space with which to apply the new DCS type.</param>
        /// <param name="rdcsPercent">The percentage of the image that will be processed
        /// as RDCS imagery, rather than DCS.</param>
        public void AddDCSType(DCSMode mode, DCSColourSpace colourSpace, float rdcsPercent)
        {
            // Copies the three arguments into a new parameter set without checking them, then
            // hands it to the overload below.
            DCSParameterSet newSet = new DCSParameterSet();
            newSet.Mode = mode;
            newSet.ColourSpace = colourSpace;
            newSet.RDCSSectionPercent = rdcsPercent;

            this.AddDCSType(newSet);
        }

        /// <summary>
        /// This method adds a new DCS type to this instance.
        /// </summary>
        /// <param name="newDCSType">The new DCS type to be generated.</param>
        public void AddDCSType(DCSParameterSet newDCSType)
        {
            // Entries are appended in call order, and duplicates are not checked.
            Array.Resize<DCSParameterSet>(ref this._DCSTypes, this._DCSTypes.Length + 1);
            _DCSTypes[_DCSTypes.Length - 1] = newDCSType;
        }

        public void AddTintMapping(TintMapping newTintMapping)
        {
            // Appends without checking for duplicates; the array must be non-null.
            Array.Resize<TintMapping>(ref _TintMappings, _TintMappings.Length + 1);
            _TintMappings[_TintMappings.Length - 1] = newTintMapping;
        }

        public void AddGradientMapping(TintMapping newGradientMapping)
        {
            // The resize goes through the field and the store through the property getter; both
            // refer to the same new array.
            Array.Resize<TintMapping>(ref _GradientMappings, _GradientMappings.Length + 1);
            GradientMappings[GradientMappings.Length - 1] = newGradientMapping;
        }
    }
}
