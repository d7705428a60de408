using System;
using System.Text;
using System.Xml.Serialization;

using GarvoVo.Utility;

namespace GarvoVo.DaVinci {
    /// <summary>
    /// A subclass of MultiChannelImage that stores a GreyscaleChannel that will be converted to a colour channel by applying a gradient mapping.
    /// </summary>
    public class ColourGradientImage : MultiChannelImage {
        #region constructors

        /// <summary>
        /// Constructor, taking the parent ImageCube as its only parameter.
        /// </summary>
        public ColourGradientImage(ImageCube parentCube)
            : base(parentCube) {
            // The prefix separates gradient images from other multi-channel images in generated
            // names, and the temporary prefix keeps script variables from clashing.
            _NamePrefix = "FC-Gr-";
            _TemporaryObjectNamePrefix = "gr_temp_";
        }

        /// <summary>
        /// Constructor, specifying the parent ImageCube, the greyscale image to convert, and the colour gradient to apply to that image.
        /// </summary>
        /// <param name="parentCube"></param>
        public ColourGradientImage(ImageCube parentCube, GreyscaleChannel baseChannel, ColourGradient gradient)
            : this(parentCube) {
            this.BaseChannel = baseChannel;
            this.ColourGradient = gradient;

            // Images built from an explicit channel and gradient are flagged as custom.
            this.IsCustomImage = true;
        }

        #endregion

        #region member variables and properties

        /// <summary>
        /// Backing field for the BaseChannel property.
        /// </summary>
        protected GreyscaleChannel _BaseChannel;

        /// <summary>
        /// The original greyscale image that will be converted to a colour gradient.
        /// </summary>
        public GreyscaleChannel BaseChannel {
            get {
                return _BaseChannel;
            }
            set {
                _BaseChannel = value;
                // Setting the base channel also resets the inherited channel array to just this
                // one channel, so the two always stay in step.
                _Channels = new GreyscaleChannel[] { _BaseChannel };
                // The name depends on both the channel and the gradient, so either setter
                // recomputes it.
                GenerateName();
            }
        }

        /// <summary>
        /// Backing field for the ColourGradient property.
        /// </summary>
        protected ColourGradient _ColourGradient;

        /// <summary>
        /// The ColourGradient that will be applied to the base image.
        /// </summary>
        public ColourGradient ColourGradient {
            get {
                return _ColourGradient;
            }
            set {
                _ColourGradient = value;
                GenerateName();
            }
        }

        #endregion

        #region image name member functions

        /// <summary>
        /// Calculates the name of the image based on the generation settings and the name prefix/suffix.
        /// </summary>
        protected override void _GenerateName() {
            StringBuilder imageNameSB = new StringBuilder(_NamePrefix);

            // Missing or empty parts are named "Undefined" so a name can still be built before
            // both properties are set.
            string baseChannelName = "Undefined";
            if (this.BaseChannel != null && this.BaseChannel.ImageName != null && this.BaseChannel.ImageName != "") {
                baseChannelName = this.BaseChannel.ImageName;
            }

            string colourGradientName = "Undefined";
            if (this.ColourGradient != null && this.ColourGradient.GradientName != null && this.ColourGradient.GradientName != "") {
                colourGradientName = this.ColourGradient.GradientName;
            }

            imageNameSB.Append("(");
            imageNameSB.Append(baseChannelName);
            imageNameSB.Append(")");
            imageNameSB.Append(_NameComponentSeparator);
            imageNameSB.Append(colourGradientName);

            imageNameSB.Append(_NameSuffix);

            _ImageName = imageNameSB.ToString();
        }

        #endregion

        #region script generation functions

        /// <summary>
        /// Gets the complete code to create a file of this image in the specified script program.
        /// </summary>
        /// <returns></returns>
        public override string GetCreationScriptCode(string scriptTargetObjectName, bool regenerateExistingFiles) {
            string currentOutputFileName = GetFilePathWithoutExtension();

            StringBuilder sb = new StringBuilder();

            // Files are skipped only when every requested output format already exists; if just
            // some exist, the image is regenerated in full.
            if (!regenerateExistingFiles && OutputImage.AllOutputFilesExist(currentOutputFileName, OutputFormats)) {
                sb.Append("# Information: all file-type variations of the gradient-mapped false colour image '");
                sb.Append(this.ImageName);
                sb.Append("' already appear to exist. The option to regenerate existing files is not enabled, so the script will not overwrite them.");
                sb.Append(Environment.NewLine);
                return sb.ToString();
            }
            else {
                // Marked before the script is written so later steps know this image will exist
                // once the script runs.
                _WillBeCreatedByScript = true;

                sb.Append("# Create the '");
                sb.Append(this.ImageName);
                sb.Append("' colour gradient image");
                sb.Append(Environment.NewLine);
                sb.Append("# Apply the gradient '");
                sb.Append(this.ColourGradient.GradientName);
                sb.Append("' to the the greyscale image '");
                sb.Append(this.BaseChannel.ImageName);
                sb.Append("'");
                sb.Append(Environment.NewLine);

                if (regenerateExistingFiles && OutputImage.AnyOutputFilesExist(currentOutputFileName, OutputFormats)) {
                    sb.Append("# Warning: one or more variations of the target file already exist, but will be overwritten as the option to regenerate existing files is enabled.");
                    sb.Append(Environment.NewLine);
                    // Recorded so callers can warn that existing data will be replaced.
                    _WillOverwriteExistingData = true;
                }

                string baseChannelName = _TemporaryObjectNamePrefix + "base_channel";
                string gradientName = _TemporaryObjectNamePrefix + "gradient";

                sb.Append(this.BaseChannel.GetReadScriptCode(baseChannelName));
                sb.Append(this.ColourGradient.GetCreationScriptCode(gradientName));
                sb.Append(scriptTargetObjectName);
                sb.Append(" = applypalette(");
                sb.Append(baseChannelName);
                sb.Append(", ");
                sb.Append(gradientName);
                // Min 0.0 and max 1.0 fix the range over which the palette is spread, so base
                // values are expected to lie between 0 and 1.
                sb.Append(", min = 0.0, max = 1.0)");
                sb.Append(Environment.NewLine);
                sb.Append(GetImageFileWriteCode(scriptTargetObjectName, regenerateExistingFiles));
                // Temporary objects are freed only after the file write, since the write reads the
                // result built from them.
                sb.Append(OutputImage.GetDeallocationScriptCode(baseChannelName));
                sb.Append(OutputImage.GetDeallocationScriptCode(gradientName));
            }

            return OutputImage.ExecuteGlobalScriptPostProcessing(ParentCube, sb.ToString());
        }

        #endregion
    }
}
