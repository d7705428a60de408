using System.Text;
using System;

namespace GarvoVo.DaVinci
{
    /// <summary>
    /// Represents a decorrelation stretch false colour (DCS) image.
    /// </summary>
    public class DCSImage : MultiChannelImage
    {
        /// <summary>
        /// Stores the configuration of DCS parameters that determines how
        /// a decorrelation stretch is applied to the source image.
        /// </summary>
        protected DCSParameterSet _DCSConfiguration;

        /// <summary>
        /// Stores a refrence to the source image for this false colour image.
        /// </summary>
        protected MultiChannelImage _SourceImage;

        /////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Stores the configuration of DCS parameters that determines how
        /// a decorrelation stretch is applied to the source image.
        /// </summary>
        public DCSParameterSet DCSConfiguration
        {
            get { return _DCSConfiguration; }
            set 
            { 
                // A null value makes the subscription below throw. The previous set's
                // subscription is removed first, so only the set in use renames this image.
                if (_DCSConfiguration != null)
                {
                    _DCSConfiguration.NameRelatedValueChanged -= DCSNameEventHander;
                }
                _DCSConfiguration = value;
                _DCSConfiguration.NameRelatedValueChanged += DCSNameEventHander;
            }
        }

        /// <summary>
        /// Stores a refrence to the source image for this false colour image.
        /// </summary>
        public MultiChannelImage SourceImage
        {
            get { return _SourceImage; }
            set { _SourceImage = value; }
        }

        /////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Paramterized constructor
        /// </summary>
        /// <param name="parentCube">A reference to the ImageCube object to which this image belongs</param>
        /// <param name="sourceImage">A reference to the source image for this false colour image.</param>
        /// <param name="dcsConfig">The parameters for a decorrelation
        /// stretch that the original source image is to be submitted to.</param>
        public DCSImage(ImageCube parentCube,
            MultiChannelImage sourceImage, DCSParameterSet dcsConfig)
            : base(parentCube)
        {
            // The prefix is set before GenerateName runs at the end of the constructor.
            _NamePrefix = "FC-DCS-";
            _SourceImage = sourceImage;
            // The channel array is shared with the source image, not copied, so changes to the
            // source's channels show up here.
            _Channels = _SourceImage.Channels;
            // Setting this through the property subscribes the rename handler. It must come before
            // GenerateName, because the name is built from this configuration.
            DCSConfiguration = dcsConfig;
            UseInStandardLumaColourImages = dcsConfig.UseInStandardLumaColourImages;

            GenerateName();
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="parentCube">A reference to the ImageCube object to which this image belongs</param>
        /// <param name="sourceImage">A reference to the source image for this false colour image.</param>
        public DCSImage(ImageCube parentCube,
            MultiChannelImage sourceImage)
            : this(parentCube, sourceImage, new DCSParameterSet())
        {
        }
        
        /// <summary>
        /// This event handler should be subscribed by the DCSConfiguration
        /// object of this class. It responds to NameRelatedValueChanged events
        /// and regenerates the ImageName property value to keep names and
        /// preview filenames up to date if form controls cause change in the
        /// DCSConfiguration settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void DCSNameEventHander(Object sender, NameRelatedValueChangedArgs e)
        {
            GenerateName();
        }
        
        /// <summary>
        /// Builds the name of this image from its prefix, the name of the
        /// source image, the decorrelation stretch type and its suffix.
        /// </summary>
        protected override void _GenerateName()
        {
            StringBuilder name = new StringBuilder(_NamePrefix);
            // Spaces become underscores in the source name. For example, "My Image" gives
            // "FC-DCS-(My_Image)", followed by the separator, "DCS_(RGB)" and the suffix.
            string sourceImageName = _SourceImage.ImageName.Trim().Replace(" ", "_");
            name.Append("(");
            name.Append(sourceImageName);
            name.Append(")");
            name.Append(_NameComponentSeparator);
            name.Append(GetDCSTypeName());
            name.Append(_NameSuffix);
            _ImageName = name.ToString();
        }
        
        /// <summary>
        /// Generates a string name for the decorrelation stretch performed.
        /// </summary>
        /// <returns>A string name for the decorrelation stretch performed,
        /// with no leading or trailing separators.</returns>
        public string GetDCSTypeName()
        {
            StringBuilder name = new StringBuilder();

            bool addedRDCSPercent = false;

            // An unsupported mode throws here, and because GetDCSTypeName runs from the
            // constructor through GenerateName, construction fails too.
            switch (DCSConfiguration.Mode) 
            {
                case DCSMode.Standard:
                    name.Append("DCS_");
                    break;
                case DCSMode.Running:
                    name.Append("RDCS_");
                    addedRDCSPercent = true;
                    break;
                default:
                    throw new System.ArgumentException("The DCS Type of this " +
                        "image ('" + ImageName + "') is set to an unsupported value " +
                        "('" + DCSConfiguration.Mode.ToString() + "')");
            }

            switch (DCSConfiguration.ColourSpace) {
                case DCSColourSpace.RGB:
                    name.Append("(RGB");
                    break;
                case DCSColourSpace.YUV:
                    name.Append("(YUV");
                    break;
                case DCSColourSpace.HSL:
                    name.Append("(HSL");
                    break;
                case DCSColourSpace.HSV:
                    name.Append("(HSV");
                    break;
                case DCSColourSpace.HSY:
                    name.Append("(HSY");
                    break;
                case DCSColourSpace.IHSL:
                    name.Append("(IHSL");
                    break;
                default:
                    throw new System.ArgumentException("The colourspace of this " +
                        "image ('" + ImageName + "') is set to an unsupported value " +
                        "('" + DCSConfiguration.ColourSpace.ToString() +
                        "')");
            }
            if (addedRDCSPercent)
            {
                // The section fraction is shown as a whole percent. For example, 0.25 becomes
                // "-25_Percent". A fraction of 1.0 or more gives three or more digits.
                name.Append(String.Format("-{0:00}",
                    DCSConfiguration.RDCSSectionPercent * 100f));
                name.Append("_Percent");
            }
            // -32768 is the value for which the ignore part is left out of the name.
            if (_DCSConfiguration.Ignore != -32768f)
            {
              string ignoreValueDisplay = String.Format("{0:F3}",
                  _DCSConfiguration.Ignore);

              // Zero, and values whose magnitude exceeds 10, drop their decimals. For example, 255
              // gives "255", while 0.5 gives "0.500", which becomes "0d500" below.
              if (_DCSConfiguration.Ignore == 0f
                || Math.Abs(_DCSConfiguration.Ignore) > 10f)
              {
                ignoreValueDisplay = String.Format("{0:F0}",
                    _DCSConfiguration.Ignore);
              }
              // The decimal point becomes 'd' so the name gains no extra '.' that could be read as
              // a file extension.
              ignoreValueDisplay = ignoreValueDisplay.Replace('.', 'd');

              name.Append("-Ignore_");
              name.Append(ignoreValueDisplay);
            }

            // Variance appears in the name only when it differs from
            // DCSParameterSet.DefaultVariance, and it uses the same formatting rules as ignore.
            if (_DCSConfiguration.Variance != DCSParameterSet.DefaultVariance)
            {
              string varianceValueDisplay = String.Format("{0:F3}",
                  _DCSConfiguration.Variance);

              if (_DCSConfiguration.Variance == 0f
                || Math.Abs(_DCSConfiguration.Variance) > 10f)
              {
                varianceValueDisplay = String.Format("{0:F0}",
                    _DCSConfiguration.Variance);
              }
              varianceValueDisplay = varianceValueDisplay.Replace('.', 'd');

              name.Append("-Variance_");
              name.Append(varianceValueDisplay);
            }

            name.Append(")");
            return name.ToString();
        }
        
        /// <summary>
        /// Generates unix-shell-command-like script code that will cause an
        /// AVISYS script execution to generate the false colour image
        /// according to the parameters specified by properties in this class
        /// instance.
        /// </summary>
        /// <returns>A unix-shell-command-like script that will cause an AVISYS
        /// script execution to generate the false colour image.</returns>
        public override string GetCreationScriptCode(string scriptTargetObjectName,
            bool regenerateExistingFiles)
        {
            StringBuilder sb = new StringBuilder();
            string targetFilename = GetFilePathWithoutExtension();

            // When every output format already exists and regeneration is off, only a comment is
            // returned and the flags below stay unset.
            if (!regenerateExistingFiles
                && OutputImage.AllOutputFilesExist(targetFilename, OutputFormats)
                )
            {
                sb.Append("# Information: all file-type variations of the decorrelation " +
                    "stretch false colour image '" + _ImageName + "' already appear to "
                    + "exist. The option to regenerate existing files is not enabled, " +
                    "so the script will not overwrite them.");
                sb.Append(Environment.NewLine);
                return sb.ToString();
            }
            
            /* here, we're doing real work */
            _WillBeCreatedByScript = true;

            sb.Append("# Create the '");
            sb.Append(ImageName);
            sb.Append("' decorrelation stretch image");
            sb.Append(Environment.NewLine);

            sb.Append("# Generate a decorrelation stretch variation of '");

            sb.Append(targetFilename);
            sb.Append("'.");
            sb.Append(Environment.NewLine);
            // Overwriting is reported only when at least one output exists, which can be fewer
            // than all of the formats.
            if (regenerateExistingFiles
                && OutputImage.AnyOutputFilesExist(targetFilename, OutputFormats))
            {
                sb.Append("# Warning: one or more variations of the target file "
                    + "already exist, but will be overwritten as the option to "
                    + "regenerate existing files is enabled.");
                sb.Append(Environment.NewLine);
                _WillOverwriteExistingData = true;
            }

            // The source object name is derived from the instance's temporary prefix, so it
            // differs from the target object passed in by the caller.
            string sourceImageObjectName = _TemporaryObjectNamePrefix + "dcs";
            sb.Append(_SourceImage.GetReadScriptCode(sourceImageObjectName));
            // The order matters: the source is read, stretched into the target, written to disk,
            // and only then are both objects freed.
            sb.Append(GetDCSScriptCode(scriptTargetObjectName, sourceImageObjectName));
            sb.Append(GetImageFileWriteCode(scriptTargetObjectName, OutputFormats,
                targetFilename, regenerateExistingFiles));

            sb.Append(OutputImage.GetDeallocationScriptCode(sourceImageObjectName));
            sb.Append(OutputImage.GetDeallocationScriptCode(scriptTargetObjectName));
            return OutputImage.ExecuteGlobalScriptPostProcessing(ParentCube,
                sb.ToString());
        }
        
        /// <summary>
        /// Generates the part of a script that'll cause a decorrelation stretch
        /// to be applied to the current image buffer.
        /// </summary>
        /// <returns>A part of a unix-shell-command-like script that will cause
        /// an AVISYS script to generate a decorrelation stretch of the current
        /// image buffer.</returns>
        protected string GetDCSScriptCode(string scriptTargetObjectName,
            string sourceObjectName)
        {
            string baseScriptCode = "";
            // Every colour space except RGB is converted out of RGB, stretched, and converted
            // back, so the result is always RGB. The input is converted to float first in every
            // case.
            switch (DCSConfiguration.ColourSpace)
            {
                case DCSColourSpace.RGB:
                    switch (DCSConfiguration.Mode)
                    {
                        case DCSMode.Standard:
                            baseScriptCode = "%TARGETOBJECT% = dcsf(tofloat(%SOURCEOBJECT%), ignore = %IGNORE%, variance = %VARIANCE%)";
                            break;
                        case DCSMode.Running:
                            baseScriptCode = "%TARGETOBJECT% = rdcsf(tofloat(%SOURCEOBJECT%), xsizepercent = %RDCSSEECTIONPERCENT%, ysizepercent = %RDCSSEECTIONPERCENT%, ignore = %IGNORE%, variance = %VARIANCE%)";
                            break;
                        default:
                            throw new System.ArgumentException("The DCS Type of this " +
                                "image ('" + ImageName + "') is set to an unsupported value " +
                                "('" + DCSConfiguration.Mode.ToString() + "')");
                    }
                    break;
                case DCSColourSpace.YUV:
                    switch (DCSConfiguration.Mode)
                    {
                        case DCSMode.Standard:
                            baseScriptCode = "%TARGETOBJECT% = ynuv2rgb(dcsf(rgb2ynuv(tofloat(%SOURCEOBJECT%)), ignore = %IGNORE%, variance = %VARIANCE%))";
                            break;
                        case DCSMode.Running:
                            baseScriptCode = "%TARGETOBJECT% = ynuv2rgb(rdcsf(rgb2ynuv(tofloat(%SOURCEOBJECT%)), xsizepercent = %RDCSSEECTIONPERCENT%, ysizepercent = %RDCSSEECTIONPERCENT%, ignore = %IGNORE%, variance = %VARIANCE%))";
                            break;
                        default:
                            throw new System.ArgumentException("The DCS Type of this " +
                                "image ('" + ImageName + "') is set to an unsupported value " +
                                "('" + DCSConfiguration.Mode.ToString() + "')");
                    }
                    break;
                case DCSColourSpace.HSL:
                    switch (DCSConfiguration.Mode)
                    {
                        case DCSMode.Standard:
                            baseScriptCode = "%TARGETOBJECT% = hsl2rgb(dcsf(rgb2hsl(tofloat(%SOURCEOBJECT%)), ignore = %IGNORE%, variance = %VARIANCE%))";
                            break;
                        case DCSMode.Running:
                            baseScriptCode = "%TARGETOBJECT% = hsl2rgb(rdcsf(rgb2hsl(tofloat(%SOURCEOBJECT%)), xsizepercent = %RDCSSEECTIONPERCENT%, ysizepercent = %RDCSSEECTIONPERCENT%, ignore = %IGNORE%, variance = %VARIANCE%))";
                            break;
                        default:
                            throw new System.ArgumentException("The DCS Type of this " +
                                "image ('" + ImageName + "') is set to an unsupported value " +
                                "('" + DCSConfiguration.Mode.ToString() + "')");
                    }
                    break;
                case DCSColourSpace.HSV:
                    switch (DCSConfiguration.Mode)
                    {
                        case DCSMode.Standard:
                            baseScriptCode = "%TARGETOBJECT% = hsv2rgb(dcsf(rgb2hsv(tofloat(%SOURCEOBJECT%)), ignore = %IGNORE%, variance = %VARIANCE%))";
                            break;
                        case DCSMode.Running:
                            baseScriptCode = "%TARGETOBJECT% = hsv2rgb(rdcsf(rgb2hsv(tofloat(%SOURCEOBJECT%)), xsizepercent = %RDCSSEECTIONPERCENT%, ysizepercent = %RDCSSEECTIONPERCENT%, ignore = %IGNORE%, variance = %VARIANCE%))";
                            break;
                        default:
                            throw new System.ArgumentException("The DCS Type of this " +
                                "image ('" + ImageName + "') is set to an unsupported value " +
                                "('" + DCSConfiguration.Mode.ToString() + "')");
                    }
                    break;
                case DCSColourSpace.HSY:
                    switch (DCSConfiguration.Mode)
                    {
                        case DCSMode.Standard:
                            baseScriptCode = "%TARGETOBJECT% = hsy2rgb(dcsf(rgb2hsy(tofloat(%SOURCEOBJECT%)), ignore = %IGNORE%, variance = %VARIANCE%))";
                            break;
                        case DCSMode.Running:
                            baseScriptCode = "%TARGETOBJECT% = hsy2rgb(rdcsf(rgb2hsy(tofloat(%SOURCEOBJECT%)), xsizepercent = %RDCSSEECTIONPERCENT%, ysizepercent = %RDCSSEECTIONPERCENT%, ignore = %IGNORE%, variance = %VARIANCE%))";
                            break;
                        default:
                            throw new System.ArgumentException("The DCS Type of this " +
                                "image ('" + ImageName + "') is set to an unsupported value " +
                                "('" + DCSConfiguration.Mode.ToString() + "')");
                    }
                    break;
                case DCSColourSpace.IHSL:
                    switch (DCSConfiguration.Mode)
                    {
                        case DCSMode.Standard:
                            baseScriptCode = "%TARGETOBJECT% = ihsl2rgb(dcsf(rgb2ihsl(tofloat(%SOURCEOBJECT%)), ignore = %IGNORE%, variance = %VARIANCE%))";
                            break;
                        case DCSMode.Running:
                            baseScriptCode = "%TARGETOBJECT% = ihsl2rgb(rdcsf(rgb2ihsl(tofloat(%SOURCEOBJECT%)), xsizepercent = %RDCSSEECTIONPERCENT%, ysizepercent = %RDCSSEECTIONPERCENT%, ignore = %IGNORE%, variance = %VARIANCE%))";
                            break;
                        default:
                            throw new System.ArgumentException("The DCS Type of this " +
                                "image ('" + ImageName + "') is set to an unsupported value " +
                                "('" + DCSConfiguration.Mode.ToString() + "')");
                    }
                    break;
                default:
                    throw new System.ArgumentException("The DCS colourspace of this " +
                        "image ('" + ImageName + "') is set to an unsupported value " +
                        "('" + DCSConfiguration.ColourSpace.ToString() +
                        "')");
            }

            // Standard-mode templates contain no section placeholder, so the section replacement
            // below leaves them unchanged.
            baseScriptCode = baseScriptCode.Replace("%TARGETOBJECT%", scriptTargetObjectName);
            baseScriptCode = baseScriptCode.Replace("%SOURCEOBJECT%", sourceObjectName);
            baseScriptCode = baseScriptCode.Replace("%RDCSSEECTIONPERCENT%",
                Utility.FormatConverter.FloatToString(DCSConfiguration.RDCSSectionPercent));
            baseScriptCode = baseScriptCode.Replace("%IGNORE%",
                Utility.FormatConverter.FloatToString(DCSConfiguration.Ignore));
            // The ignore value is inserted as it stands, -32768 included, even though the name
            // leaves it out.
            baseScriptCode = baseScriptCode.Replace("%VARIANCE%",
                Utility.FormatConverter.FloatToString(DCSConfiguration.Variance));

            StringBuilder sb = new StringBuilder(baseScriptCode);
            sb.Append(Environment.NewLine);
            return sb.ToString();
        }

        /// <summary>
        /// The DCSImage class never uses any disallowed channels - that is,
        /// it uses only visible channels, and doesn't use channels like
        /// standard deviation or differenced channels or correlation channels.
        /// </summary>
        /// <returns>Always returns false.</returns>
        public override bool ContainsDisallowedChannels()
        {
            // The result is fixed and does not depend on the source image's channels.
            return false;
        }

    }
}
