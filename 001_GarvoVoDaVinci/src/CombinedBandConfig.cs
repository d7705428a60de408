namespace GarvoVo.DaVinci {
    /// <summary>
    /// A class that defines operations to perform on a particular channel when it is combined for display
    /// in a multi-channel image.
    /// </summary>
    public class CombinedBandConfig {
        #region member variables and properties

        /// <summary>
        /// Backing field for CombineMode property.
        /// </summary>
        protected BandCombineMethod _BandCombineMode;

        /// <summary>
        /// The method that will be used to combine this channel with other channels in the parent image.
        /// </summary>
        public BandCombineMethod BandCombineMode {
            get {
                return _BandCombineMode;
            }
            set {
                _BandCombineMode = value;
            }
        }

        /// <summary>
        /// Backing field for OutputTransformations property.
        /// </summary>
        protected TransformationProfileCollection _OutputTransformations;

        /// <summary>
        /// A collection of transformations to perform on this channel's image data for output purposes.
        /// </summary>
        public TransformationProfileCollection OutputTransformations {
            get {
                return _OutputTransformations;
            }
            set {
                _OutputTransformations = value;
            }
        }

        /// <summary>
        /// Backing field for UseAsLuminanceChannel property.
        /// </summary>
        protected bool _UseAsLuminanceChannel;

        /// <summary>
        /// Specifies whether this channel should be used as the luminance channel when combining the channels of an image into a false colour image.
        /// </summary>
        /// <remarks>
        /// If multiple channels have this option set, the results are undefined.
        /// This option is only relevant when combining a channel using Hue-Saturation-Intensity, Hue-Saturation-Lightness, or Hue-Saturation-Value.
        /// In these combine modes, only one channel may be the luminance or lightness channel, unlike RGB, where each hue has its own channel.
        /// </remarks>
        public bool UseAsLuminanceChannel {
            get {
                return _UseAsLuminanceChannel;
            }
            set {
                _UseAsLuminanceChannel = value;
            }
        }

        #endregion

        #region constructors
        /// <summary>
        /// Creates a new CombinedBandConfig with the default values: use Average to combine channels, use no output transformations, and do not use the channel as the luminance channel.
        /// </summary>
        public CombinedBandConfig() {
            // Average is the default combine mode, and the luminance flag starts off so that no
            // channel claims the single luminance slot unless asked.
            _BandCombineMode = BandCombineMethod.Average;
            _UseAsLuminanceChannel = false;
            // Starting with an empty collection rather than null lets callers add transformations
            // or wrap script code straight away.
            this.OutputTransformations = new TransformationProfileCollection();
        }

        /// <summary>
        /// Creates a new CombinedBandConfig with the specified blend method and transformation lists.
        /// </summary>
        /// <param name="bandCombineMode"></param>
        /// <param name="outputTransformations"></param>
        public CombinedBandConfig(BandCombineMethod bandCombineMode, TransformationProfileCollection outputTransformations)
            : this() {
            // The parameterless constructor has already run, so the luminance flag keeps its false
            // default and only these two fields are replaced.
            _BandCombineMode = bandCombineMode;
            // The given collection is stored as passed, so a null here replaces the empty default
            // with null.
            this.OutputTransformations = outputTransformations;
        }

        #endregion

        #region static methods

        /// <summary>
        /// Checks whether a particular combine method is used by any of the CombinedBandConfigs in a provided array.
        /// </summary>
        /// <param name="configArray"></param>
        /// <param name="method"></param>
        /// <returns></returns>
        public static bool ArrayContainsBandCombineMethod(CombinedBandConfig[] configArray, BandCombineMethod method) {
            // A null or empty array counts as not containing the method, so callers need no null
            // check of their own.
            if (configArray == null || configArray.Length == 0) {
                return false;
            }

            // Entries are dereferenced without a null check, so a null element in a non-empty
            // array throws NullReferenceException.
            foreach (CombinedBandConfig config in configArray) {
                // The first matching entry ends the search; a config using the method anywhere in
                // the array is enough.
                if (config.BandCombineMode == method) {
                    return true;
                }
            }

            return false;
        }

        #endregion
    }
}
