using System;
using System.Text;
using System.IO;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// This class is a level up from the
	/// <see cref="TrueColourComposite" />
	/// class - also designed to display three channels of data
	/// in some sort of colour image, where one of those channels
	/// is intrinsicly greyscale in that it contains only
	/// luminance data, the 'luma'; the other two channels are
	/// typified as holding some different property of the image -
	/// for example hue/saturation coordinates. The resulting
	/// image is analogous to the
	/// <see cref="FalseColourLumaBlueChannel" />
	/// image, except that the image component being used to
	/// provide the colour need not have anything to do with
	/// the luminance - a good example being to provide
	/// spatially accurate, but approximate colour data from a
	/// data set with poor spatial resolution.
	/// </summary>
	public class LumaColourImage:MultiChannelImage
	{
		/// <summary>
		/// The script code which will be used to generate this image.
		/// </summary>
		protected const string _GenerateScriptCode = " = blendcolourrgb(%LUMA%,%COLOUR%)";
		/// <summary>
		/// The name of the image which provides the luminance
		/// for this image. The name that will be used will
		/// either be this, or this suffixed with '_result.PNG',
		/// whichever is applicable. This generator will execute
		/// the scripts needed to create the file, then load the
		/// file under this name as a 'helper' image.
		/// </summary>
		protected string _LumaName;
		/// <summary>
		/// The name of the object which will provide the colour for
		/// this image. This may be an allocated object name, a
		/// file path, or an arithmetic object.
		/// </summary>
		protected string _ColourName;
		/// <summary>
		/// The name of the object which will be used in the generation
		/// script to represent the object which will provide the
		/// luminance for this image. This may be a file path, or an
		/// allocated object name.
		/// </summary>
		protected string _LumaObjectName;
		/// <summary>
		/// The name of the object which will be used in the generation
		/// script to represent the object which will provide the colour
		/// for this image. This may be a file path, or an allocated
		/// object name.
		/// </summary>
		protected string _ColourObjectName;
		/// <summary>
		/// The source path of the file which will provide the luminance
		/// for this image.
		/// </summary>
		protected string _LumaFilePath;
		/// <summary>
		/// The source path of the file which will provide the colour
		/// for this image.
		/// </summary>
		protected string _ColourFilePath;
		/// <summary>
		/// An <see cref="OutputImage" /> object which will provide the
		/// luma channel for this image when generated.
		/// </summary>
		protected OutputImage _LumaChannel;
		/// <summary>
		/// A <see cref="TintingColour" /> object which will provide the
		/// colour for this image when generated.
		/// </summary>
		protected TintingColour _TintingColour;
		/// <summary>
		/// The name of the image which provides the luminance
		/// for this image. The name that will be used will
		/// either be this, or this suffixed with '_result.PNG',
		/// whichever is applicable. This generator will execute
		/// the scripts needed to create the file, then load the
		/// file under this name as a 'helper' image.
		/// </summary>
		public string LumaName
		{
			// Every setter that feeds the image name calls GenerateName afterwards, so ImageName
			// always reflects the latest luma and colour names.
			get { return _LumaName; }
			set
			{
				_LumaName = value;
				GenerateName();
			}
		}
		/// <summary>
		/// The name of the object which will provide the colour for
		/// this image. This may be an allocated object name, a
		/// file path, or an arithmetic object.
		/// </summary>
		public string ColourName
		{
			get { return _ColourName; }
			set
			{
				_ColourName = value;
				GenerateName();
			}
		}
		/// <summary>
		/// The name of the object which will be used in the generation
		/// script to represent the object which will provide the
		/// luminance for this image. This may be a file path, or an
		/// allocated object name.
		/// </summary>
		public string LumaObjectName
		{
			get { return _LumaObjectName; }
			set
			{
				_LumaObjectName = value;
				GenerateName();
			}
		}
		/// <summary>
		/// The name of the object which will be used in the generation
		/// script to represent the object which will provide the colour
		/// for this image. This may be a file path, or an allocated
		/// object name.
		/// </summary>
		public string ColourObjectName
		{
			get { return _ColourObjectName; }
			set
			{
				_ColourObjectName = value;
				GenerateName();
			}
		}
		/// <summary>
		/// A <see cref="TintingColour" /> object which will provide the
		/// colour for this image when generated.
		/// </summary>
		public TintingColour TintingColour
		{
			get { return _TintingColour; }
			set
			{
				_TintingColour = value;
				// The colour name is copied from the tint so the image name reads the tint's name.
				// A null tint throws here, before the name is regenerated.
				_ColourName = _TintingColour.TintingColourName;
				GenerateName();
			}
		}
		/// <summary>
		/// The source path of the file which will provide the luminance
		/// for this image.
		/// </summary>
		public string LumaFilePath
		{
			get { return _LumaFilePath; }
			set
			{
				_LumaFilePath = value ?? "";
				if (value != null)
				{
					// Only the file name without directory or extension feeds the image name, so
					// two files of the same name in different folders give the same image name.
					_LumaName = Path.GetFileNameWithoutExtension(_LumaFilePath);
				}
				else
				{
					// A null path is recorded as the literal name "Null" rather than left empty,
					// so the generated name still has a luma component. The field itself becomes
					// empty, so GetCreationScriptCode treats the path as not set.
					_LumaName = "Null";
				}
				GenerateName();
			}
		}
		/// <summary>
		/// The source path of the file which will provide the colour
		/// for this image.
		/// </summary>
		public string ColourFilePath
		{
			get { return _ColourFilePath; }
			set
			{
				_ColourFilePath = value ?? "";
				if (value != null)
				{
					_ColourName = Path.GetFileNameWithoutExtension(_ColourFilePath);
				}
				else
				{
					_ColourName = "Null";
				}
				GenerateName();
			}
		}
		/// <summary>
		/// An <see cref="OutputImage" /> object which will provide the
		/// luma channel for this image when generated.
		/// </summary>
		public OutputImage LumaChannel
		{
			get { return _LumaChannel; }
			set
			{
				_LumaChannel = value;
				if (value != null)
				{
					// The channel list is replaced, not appended to. A greyscale luma gives a
					// one-element list, and a multi-channel luma shares that image's own channel
					// array.
					if (_LumaChannel is GreyscaleChannel)
					{
						_Channels = new GreyscaleChannel[1];
						_Channels[0] = (GreyscaleChannel)_LumaChannel;
					}
					else if (_LumaChannel is MultiChannelImage)
					{
						MultiChannelImage mci = (MultiChannelImage)_LumaChannel;
						_Channels = mci.Channels;
					}
					// The luma name is taken from the channel's ImageName as it stands when
					// assigned. Later renames of the channel are not followed.
					_LumaName = _LumaChannel.ImageName;
				}
				else
				{
					_LumaName = "Null";
				}
				GenerateName();
			}
		}
		/// <summary>
		/// Constructs a new instance of the
		/// <see cref="LumaColourImage" /> class
		/// linked to the specified
		/// <paramref name="parentCube" />.
		/// </summary>
		/// <param name="parentCube">
		/// The <see cref="ImageCube" /> to which this object will
		/// be linked.
		/// </param>
		public LumaColourImage(ImageCube parentCube)
			:base(parentCube)
		{
			// Every field is set to an empty string rather than left null, because
			// GetCreationScriptCode compares against "" and _GenerateName calls Trim on the names.
			_NamePrefix = "FC-LC-";
			_ImageName = "";
			_LumaName = "";
			_ColourName = "";
			_LumaObjectName = "";
			_ColourObjectName = "";
			_LumaFilePath = "";
			_ColourFilePath = "";
		}
		/// <summary>
		/// Constructs a new instance of the
		/// <see cref="LumaColourImage" /> class
		/// linked to the specified
		/// <paramref name="parentCube" />, with
		/// luma and colour data to be provided by the images with
		/// name passed in the parameters
		/// <paramref name="lumaName" /> and
		/// <paramref name="colourName" /> respectively.
		/// </summary>
		/// <param name="parentCube">
		/// The <see cref="ImageCube" /> to which this object will
		/// be linked.
		/// </param>
		/// <param name="lumaName">
		/// The name of the image which will provide the luminance
		/// for this image component, which is the only one from
		/// classes derived from <see cref="OutputImage" /> with a
		/// greyscale format. A common example could be '3_8_4_2',
		/// for the '3' band from the higher spatial resolution of
		/// the '3_8' image cube - or of course 'Thermal', for the
		/// only band of the high spatial resolution thermal image
		/// band.
		/// </param>
		/// <param name="colourName">
		/// The name of the image which will provide the colour for
		/// this image component. This image component is typically
		/// designed to provide the colour data for a bright
		/// greyscale in the first component where more or less
		/// spatially accurate colour/false colour information for
		/// a colour image would be preferred. This could be any
		/// image component, but 'FC-FU-Grn-only' is a common
		/// example.
		/// </param>
		/// <exception cref="System.ArgumentException" >
		/// This is thrown if one of the names passed is null or
		/// empty.
		/// </exception>
		public LumaColourImage(ImageCube parentCube, string lumaName,
			string colourName):this(parentCube)
		{
			// Whitespace-only names are rejected as well as null and empty ones, since trimming
			// would leave an empty component in the generated name.
			if (lumaName == null || colourName == null ||
				lumaName.Trim() == "" || colourName.Trim() == "")
			{
				throw new ArgumentException("The names passed to this " +
					"constructor cannot be empty or null.");
			}
			_LumaName = lumaName;
			_ColourName = colourName;
			// The luma and colour fields are set directly rather than through the properties, so
			// the name is generated once here instead of once per assignment.
			GenerateName();
		}
		/// <summary>
		/// Sets the value of the
		/// <see cref="DaVinci.OutputImage.ImageName" />
		/// property.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This sets the value of the
		/// <see cref="ImageName" /> property by
		/// concatetenating strings in a predefined
		/// way, using the properties
		/// <see cref="LumaName" /> and <see cref="ColourName" />
		/// to do so.
		/// </para>
		/// </remarks>
		protected override void _GenerateName()
		{
			StringBuilder nameSB = new StringBuilder(_NamePrefix);
			
			// Spaces become underscores so the name can be used as a file name and script
			// identifier. For example, " Band 3 " becomes "Band_3".
			string lumaName = _LumaName.Trim().Replace(" ","_");
			string colourName = _ColourName.Trim().Replace(" ","_");
			
			// The result has the form prefix + luma + "_Luminance" + separator + colour +
			// "_Colour" + suffix. With luma "Thermal" and colour "Tint" this starts
			// "FC-LC-Thermal_Luminance", then the separator, then "Tint_Colour".
			nameSB.Append(
				WrapNameComponentIfComplex(lumaName));
			nameSB.Append("_Luminance");
			nameSB.Append(_NameComponentSeparator);
			nameSB.Append(
				WrapNameComponentIfComplex(colourName));
			nameSB.Append("_Colour");
			nameSB.Append(_NameSuffix);
			_ImageName = nameSB.ToString();
		}
		/// <summary>
		/// Gets the code which will create the specified image band.
		/// </summary>
		/// <param name="scriptTargetObjectName" type="string">
		/// The name of the object to which the reference of the
		/// specified band will be read (as well as the values of
		/// the max and min adu properties).
		/// </param>
		/// <param name="regenerateExistingFiles" type="bool">
		/// If this is true, the code will be generated to recreate
		/// the file even if it exists, otherwise the code to create
		/// it will not be generated if the file exists on the disk
		/// in any of the specified formats.
		/// </param>
		/// <returns>
		/// The code that will create the specified band image object.
		/// </returns>
		/// <exception cref="System.Exception">
		/// This is thrown if this instance of the
		/// <see cref="LumaColourImage" /> class does not
		/// have enough data defined to generate it.
		/// </exception>
		public override string GetCreationScriptCode(
			string scriptTargetObjectName, bool regenerateExistingFiles)
		{
			string filePath = GetFilePathWithoutExtension();
			
			StringBuilder sb = new StringBuilder();

			// The skip happens only when every output format already exists. If only some exist,
			// generation goes ahead and overwrites them.
			if (regenerateExistingFiles == false
				&& AllOutputFilesExist(filePath, OutputFormats) == true)
			{
				sb = new StringBuilder();
				sb.Append("# Information: all file-type variations of the luminance/colour false colour image '");
				sb.Append(_ImageName);
				sb.Append("' already appear to exist. The option to " +
					"regenerate existing files is not enabled, so the " +
					"script will not overwrite them.");
				sb.Append(Environment.NewLine);
				return sb.ToString();
			}
			else
			{
				// This flag is set before the source combination is checked, so it stays true even
				// if the method then throws because too few sources are defined.
				_WillBeCreatedByScript = true;
				
				// Sources are tried in a fixed priority: a luma file first, then a luma channel,
				// then two object names. The first complete combination wins, and the later ones
				// are ignored.
				if (_LumaFilePath != "")
				{
					if(_ColourFilePath != "")
					{
						return ExecuteGlobalScriptPostProcessing(ParentCube,
							GetCreationScriptCodeFromLumaFileAndColourFile(
							scriptTargetObjectName, _LumaFilePath,
							_ColourFilePath, regenerateExistingFiles));
					}
					else if(_ColourObjectName != "")
					{
						return ExecuteGlobalScriptPostProcessing(ParentCube,
							GetCreationScriptCodeFromLumaFile(
							scriptTargetObjectName, _LumaFilePath,
							_ColourObjectName, regenerateExistingFiles));
					}
				}

				// An incomplete luma-file setup, one with no colour file and no colour object,
				// falls through to the channel and object-name checks instead of failing here.
				if (_LumaChannel != null)
				{
					if (_ColourFilePath != "")
					{
						if (_LumaChannel is GreyscaleChannel)
						{
							return ExecuteGlobalScriptPostProcessing(ParentCube,
								GetCreationScriptCodeFromGreyscaleChannelAndColourFile(
								scriptTargetObjectName, (GreyscaleChannel)_LumaChannel,
								_ColourFilePath, regenerateExistingFiles));
						}
						else
						{
							return ExecuteGlobalScriptPostProcessing(ParentCube,
								GetCreationScriptCodeFromLumaChannelAndColourFile(
								scriptTargetObjectName, _LumaChannel,
								_ColourFilePath, regenerateExistingFiles));
						}
					}
					else if (_TintingColour != null)
					{
						if (_LumaChannel is GreyscaleChannel)
						{
							return ExecuteGlobalScriptPostProcessing(ParentCube,
								GetCreationScriptCodeFromChannelAndTint(
								scriptTargetObjectName, (GreyscaleChannel)_LumaChannel,
								_TintingColour, regenerateExistingFiles));
						}
						else
						{
							throw new Exception("This creation method can only be " +
								"used if the luminance object is of the GreyscaleChannel" +
								" class.");
						}
					}
					else if(_ColourObjectName != "")
					{
						return ExecuteGlobalScriptPostProcessing(ParentCube,
							GetCreationScriptCodeFromLumaChannel(
							scriptTargetObjectName, _LumaChannel,
							_ColourObjectName, regenerateExistingFiles));
					}
				}

				if (_LumaObjectName != "" && _ColourObjectName != "")
				{
					return ExecuteGlobalScriptPostProcessing(ParentCube,
						GetCreationScriptCodeFromObjectNames(
						scriptTargetObjectName, _LumaObjectName,
						_ColourObjectName, regenerateExistingFiles));
				}
				else
				{
					// This is thrown as an ArgumentException, although the documentation comment
					// names System.Exception.
					throw new ArgumentException("This instance of the " +
						"LumaColourImage class ('" + ImageName + "') does " +
						"not have enough variables defined to generate it.");
				}
			}
		}
		/// <summary>
		/// Gets the code which will create this image, using an object
		/// which can be read from the specified
		/// <paramref name="lumaChannel" /> as the
		/// <see cref="DaVinci.OutputImage.GetName" method of the
		/// specified<paramref name="lumaChannel" /> for the luminance
		/// channel of this image, and the file at
		/// <paramref name="colourFilePath" /> for the colour of
		/// this image.
		/// </summary>
		/// <param name="scriptTargetObjectName" type="string">
		/// The name of the object to which the reference of the
		/// luminance/colour image will be read.
		/// </param>
		/// <param name="lumaChannel" type="OutputImage">
		/// An object which can be scripted by
		/// <see cref="DaVinci.OutputImage.GetReadScriptCode" />
		/// to provide the untransformed luminance channel for this
		/// image.
		/// </param>
		/// <param name="colourFilePath" type="string">
		/// The file path from which the colour channel of this image
		/// will be read in the generation script. This instance
		/// will add the object reference as an independent
		/// temporary object.
		/// </param>
		/// <returns>
		/// The code that will create a <see cref="LumaColourImage" />
		/// object.
		/// </returns>
		public string GetCreationScriptCodeFromLumaChannelAndColourFile(
			string scriptTargetObjectName, OutputImage lumaChannel,
			string colourFilePath, bool regenerateExistingFiles)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("# Create the '");
			sb.Append(ImageName);
			sb.Append("' luminance/colour image");
			sb.Append(Environment.NewLine);
			sb.Append("# Apply the colour of the file '");
			sb.Append(colourFilePath);
			sb.Append("' to the luminance of the image '");
			sb.Append(lumaChannel.GetName());
			sb.Append("'");
			sb.Append(Environment.NewLine);
			
			// Read in the luminance channel
			string lumaChannelObjectID = _TemporaryObjectNamePrefix
				+ "luma_047";
			sb.Append(lumaChannel.GetReadScriptCode(lumaChannelObjectID));
			
			// Read in the colour channel
			string colourChannelObjectID = _TemporaryObjectNamePrefix
				+ "colour_047";
			sb.Append(_GetReadScriptCode("", colourChannelObjectID, colourFilePath));
			
			// Create the  code using those names
			sb.Append(GetCreationScriptCodeFromObjectNames(
				scriptTargetObjectName, lumaChannelObjectID,
				colourChannelObjectID, regenerateExistingFiles));

			// Deallocate the object
			sb.Append(GetDeallocationScriptCode(lumaChannelObjectID));
			sb.Append(GetDeallocationScriptCode(colourChannelObjectID));

			return sb.ToString();
		}
		/// <summary>
		/// Gets the code which will create this image, using an object
		/// which can be read from the specified
		/// <paramref name="lumaChannel" /> as the
		/// <see cref="DaVinci.OutputImage.GetName" method of the
		/// specified<paramref name="lumaChannel" /> for the luminance
		/// channel of this image, and the value passed in the
		/// parameter <paramref name="colourObjectName" /> for
		/// the colour of this image.
		/// </summary>
		/// <param name="scriptTargetObjectName" type="string">
		/// The name of the object to which the reference of the
		/// luminance/colour image will be read.
		/// </param>
		/// <param name="lumaChannel" type="OutputImage">
		/// An object which can be scripted by
		/// <see cref="DaVinci.OutputImage.GetReadScriptCode" />
		/// to provide the untransformed luminance channel for this
		/// image.
		/// </param>
		/// <param name="colourObjectName" type="string">
		/// The name of the object in the script which will provide
		/// the colour for this image.
		/// </param>
		/// <returns>
		/// The code that will create a <see cref="LumaColourImage" />
		/// object.
		/// </returns>
		public string GetCreationScriptCodeFromLumaChannel(
			string scriptTargetObjectName, OutputImage lumaChannel,
			string colourObjectName, bool regenerateExistingFiles)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("# Create the '");
			sb.Append(ImageName);
			sb.Append("' luminance/colour image");
			sb.Append(Environment.NewLine);
			sb.Append("# Apply the colour of the object '");
			sb.Append(colourObjectName);
			sb.Append("' to the luminance of the image '");
			sb.Append(lumaChannel.GetName());
			sb.Append("'");
			sb.Append(Environment.NewLine);
			
			// Read in the luminance channel
			string lumaChannelObjectID = _TemporaryObjectNamePrefix
				+ "luma_043";
			sb.Append(lumaChannel.GetReadScriptCode(
				lumaChannelObjectID));
			
			// Create the  code using those names
			sb.Append(GetCreationScriptCodeFromObjectNames(
				scriptTargetObjectName, lumaChannelObjectID,
				colourObjectName, regenerateExistingFiles));

			// Deallocate the object
			sb.Append(GetDeallocationScriptCode(lumaChannelObjectID));

			return sb.ToString();
		}
		/// <summary>
		/// Gets the code which will create this image, using an object
		/// which can be read from the specified
		/// <paramref name="lumaChannel" /> as the
		/// <see cref="DaVinci.OutputImage.GetName" method of the
		/// specified<paramref name="lumaChannel" /> for the luminance
		/// channel of this image, and the file at
		/// <paramref name="colourFilePath" /> for the colour of
		/// this image.
		/// </summary>
		/// <param name="scriptTargetObjectName" type="string">
		/// The name of the object to which the reference of the
		/// luminance/colour image will be read.
		/// </param>
		/// <param name="lumaChannel" type="GreyscaleChannel">
		/// An object which can be scripted by
		/// <see cref="DaVinci.OutputImage.GetReadScriptCode" />
		/// to provide the untransformed luminance channel for this
		/// image.
		/// </param>
		/// <param name="colourFilePath" type="string">
		/// The file path from which the colour channel of this image
		/// will be read in the generation script.
		/// </param>
		/// <returns>
		/// The code that will create a <see cref="LumaColourImage" />
		/// object.
		/// </returns>
		public string GetCreationScriptCodeFromGreyscaleChannelAndColourFile(
			string scriptTargetObjectName, GreyscaleChannel lumaChannel,
			string colourFilePath, bool regenerateExistingFiles)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("# Create the '");
			sb.Append(ImageName);
			sb.Append("' luminance/colour image");
			sb.Append(Environment.NewLine);
			sb.Append("# Apply the colour of the file '");
			sb.Append(colourFilePath);
			sb.Append("' to the luminance of the image '");
			sb.Append(lumaChannel.GetName());
			sb.Append("'");
			sb.Append(Environment.NewLine);
			// The caller's UseSecondaryImage setting is saved here and restored before returning.
			// The change is meant to last only for the read script built in between.
			bool luminanceIsSecondaryImage = lumaChannel.UseSecondaryImage;
			if (lumaChannel.IsSingleSpectralBand)
			{
				if (lumaChannel.HasSecondarySourceImage)
				{
					// For a single spectral band, a secondary source image is preferred over the
					// primary one whenever it exists.
					lumaChannel.UseSecondaryImage = true;
					sb.Append("# The luminance object is an individual " +
						"spectral band for which a secondary source image " +
						"is present.");
					sb.Append(Environment.NewLine);
					sb.Append("# The secondary source image will be used.");
					sb.Append(Environment.NewLine);
				}
				else
				{
					sb.Append("# The luminance object is an individual " +
						"spectral band, but no secondary source image was " +
						"found.");
					sb.Append(Environment.NewLine);
					sb.Append("# The primary source image will be used.");
					sb.Append(Environment.NewLine);
				}
			}
			
			// Read in the luminance channel
			string lumaChannelObjectID = _TemporaryObjectNamePrefix
				+ "luma_047";
			// GetReadScriptCode must run while the temporary UseSecondaryImage setting is still in
			// force, so it cannot be moved after the restore.
			sb.Append(lumaChannel.GetReadScriptCode(lumaChannelObjectID));
			
			// Read in the colour channel
			string colourChannelObjectID = _TemporaryObjectNamePrefix
				+ "colour_047";
			sb.Append(_GetReadScriptCode("", colourChannelObjectID, colourFilePath));
			
			// Create the  code using those names
			sb.Append(GetCreationScriptCodeFromObjectNames(
				scriptTargetObjectName, lumaChannelObjectID,
				colourChannelObjectID, regenerateExistingFiles));

			// Deallocate the object
			sb.Append(GetDeallocationScriptCode(lumaChannelObjectID));
			sb.Append(GetDeallocationScriptCode(colourChannelObjectID));

			// If an exception is thrown between the change and this line, the setting is not
			// restored, because there is no try/finally.
			lumaChannel.UseSecondaryImage = luminanceIsSecondaryImage;

			return sb.ToString();
		}
		/// <summary>
		/// Gets the code which will create this image, using an object
		/// which can be read from the specified
		/// <paramref name="lumaChannel" /> for the luminance
		/// channel of this image, and the object created by the
		/// specified <paramref name="tColour" /> for the colour of
		/// this image.
		/// </summary>
		/// <param name="scriptTargetObjectName" type="string">
		/// The name of the object to which the reference of the
		/// luminance/colour image will be read.
		/// </param>
		/// <param name="lumaChannel" type="GreyscaleChannel">
		/// An object which can be scripted by
		/// <see cref="DaVinci.OutputImage.GetReadScriptCode" />
		/// to provide the untransformed luminance channel for this
		/// image.
		/// </param>
		/// <param name="tColour" type="TintingColour">
		/// The tinting colour which will provide the colour
		/// for this image.
		/// </param>
		/// <returns>
		/// The code that will create a <see cref="LumaColourImage" />
		/// object.
		/// </returns>
		public string GetCreationScriptCodeFromChannelAndTint(
			string scriptTargetObjectName, GreyscaleChannel lumaChannel,
			TintingColour tColour, bool regenerateExistingFiles)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("# Create the '");
			sb.Append(ImageName);
			sb.Append("' tinted greyscale image");
			sb.Append(Environment.NewLine);
			sb.Append("# Apply the colour of the tint '");
			sb.Append(tColour.TintingColourName);
			sb.Append("' to the luminance of the image '");
			sb.Append(lumaChannel.ImageName);
			sb.Append("'");
			sb.Append(Environment.NewLine);
			bool luminanceIsSecondaryImage = lumaChannel.UseSecondaryImage;
			if (lumaChannel.IsSingleSpectralBand)
			{
				if (lumaChannel.HasSecondarySourceImage)
				{
					lumaChannel.UseSecondaryImage = true;
					sb.Append("# The luminance object is an individual " +
						"spectral band for which a secondary source image " +
						"is present.");
					sb.Append(Environment.NewLine);
					sb.Append("# The secondary source image will be used.");
					sb.Append(Environment.NewLine);
				}
				else
				{
					sb.Append("# The luminance object is an individual " +
						"spectral band, but no secondary source image was " +
						"found.");
					sb.Append(Environment.NewLine);
					sb.Append("# The primary source image will be used.");
					sb.Append(Environment.NewLine);
				}
			}
			
			// Read in the luminance channel
			string lumaChannelObjectID = _TemporaryObjectNamePrefix
				+ "luma_041";
			sb.Append(lumaChannel.GetReadScriptCode(lumaChannelObjectID));
			
			// Read in the colour channel
			string colourChannelObjectID = _TemporaryObjectNamePrefix
				+ "colour_041";
			// The tint's creation code receives the luma object, so the luma must be read before
			// this line.
			sb.Append(tColour.GetCreationScriptCode(colourChannelObjectID, lumaChannelObjectID));
			
			// Create the code using those names
			sb.Append(GetCreationScriptCodeFromObjectNames(
				scriptTargetObjectName, lumaChannelObjectID,
				colourChannelObjectID, regenerateExistingFiles));

			// Deallocate the object
			sb.Append(GetDeallocationScriptCode(lumaChannelObjectID));
			sb.Append(GetDeallocationScriptCode(colourChannelObjectID));

			lumaChannel.UseSecondaryImage = luminanceIsSecondaryImage;

			return sb.ToString();
		}
		/// <summary>
		/// Gets the code which will create this image, using an object
		/// read from the specified
		/// <paramref name="lumaFilePath" /> for the luminance
		/// channel of this image, and a value passed to the parameter
		/// <paramref name="colourObjectName" /> for the colour of
		/// this image.
		/// </summary>
		/// <param name="scriptTargetObjectName" type="string">
		/// The name of the object to which the reference of the
		/// luminance/colour image will be read.
		/// </param>
		/// <param name="lumaFilePath" type="string">
		/// The file path from which the luminance channel of this
		/// image will be read in the generation script.
		/// </param>
		/// <param name="colourObjectName" type="string">
		/// The name of the object in the script which will provide
		/// the colour for this image.
		/// </param>
		/// <returns>
		/// The code that will create a <see cref="LumaColourImage" />
		/// object.
		/// </returns>
		public string GetCreationScriptCodeFromLumaFile(
			string scriptTargetObjectName, string lumaFilePath,
			string colourObjectName, bool regenerateExistingFiles)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("# Create the '");
			sb.Append(ImageName);
			sb.Append("' luminance/colour image");
			sb.Append(Environment.NewLine);
			sb.Append("# Apply the colour of the file '");
			// The comment written to the script calls this a file, although the value is an object
			// name.
			sb.Append(colourObjectName);
			sb.Append("' to the luminance of the file '");
			sb.Append(lumaFilePath);
			sb.Append("'");
			sb.Append(Environment.NewLine);
			
			// Read in the luminance channel
			string lumaChannelObjectID = _TemporaryObjectNamePrefix
				+ "luma_039";
			sb.Append(_GetReadScriptCode("",lumaChannelObjectID, lumaFilePath));
			
			// Create the  code using those names
			sb.Append(GetCreationScriptCodeFromObjectNames(
				scriptTargetObjectName, lumaChannelObjectID,
				colourObjectName, regenerateExistingFiles));

			// Deallocate the object
			sb.Append(GetDeallocationScriptCode(lumaChannelObjectID));

			return sb.ToString();
		}
		/// <summary>
		/// Gets the code which will create this image, using an object
		/// read from the specified
		/// <paramref name="lumaFilePath" /> for the luminance
		/// channel of this image, and an object read from the specified
		/// <paramref name="colourFilePath" /> for the colour of
		/// this image.
		/// </summary>
		/// <param name="scriptTargetObjectName" type="string">
		/// The name of the object to which the reference of the
		/// luminance/colour image will be read.
		/// </param>
		/// <param name="lumaFilePath" type="string">
		/// The file path from which the luminance channel of this
		/// image will be read in the generation script.
		/// </param>
		/// <param name="colourFilePath" type="string">
		/// The file path from which the colour channel of this
		/// image will be read in the generation script.
		/// </param>
		/// <returns>
		/// The code that will create a <see cref="LumaColourImage" />
		/// object.
		/// </returns>
		public string GetCreationScriptCodeFromLumaFileAndColourFile(
			string scriptTargetObjectName, string lumaFilePath,
			string colourFilePath, bool regenerateExistingFiles)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("# Create the '");
			sb.Append(ImageName);
			sb.Append("' luminance/colour image");
			sb.Append(Environment.NewLine);
			sb.Append("# Apply the colour of the file '");
			sb.Append(colourFilePath);
			sb.Append("' to the luminance of the file '");
			sb.Append(lumaFilePath);
			sb.Append("'");
			sb.Append(Environment.NewLine);
			
			// Read in the luminance channel
			string lumaChannelObjectID = _TemporaryObjectNamePrefix
				+ "luma_037";
			sb.Append(_GetReadScriptCode("",lumaChannelObjectID, lumaFilePath));
			
			// Read in the colour channel
			string colourChannelObjectID = _TemporaryObjectNamePrefix
				+ "colour_037";
			sb.Append(_GetReadScriptCode("", colourChannelObjectID, colourFilePath));
			
			// Create the  code using those names
			sb.Append(GetCreationScriptCodeFromObjectNames(
				scriptTargetObjectName, lumaChannelObjectID,
				colourChannelObjectID, regenerateExistingFiles));

			// Deallocate the object
			sb.Append(GetDeallocationScriptCode(lumaChannelObjectID));
			sb.Append(GetDeallocationScriptCode(colourChannelObjectID));

			return sb.ToString();
		}
		/// <summary>
		/// Gets the code to create this image using the values passed
		/// for the arguments <paramref name="scriptTargetObjectName" />,
		/// <paramref name="lumaObjectName" /> and
		/// <paramref name="colourObjectName" />.
		/// </summary>
		/// <param name="scriptTargetObjectName" type="string">
		/// The name of the object to which the reference of the
		/// luminance/colour image will be read.
		/// </param>
		/// <param name="lumaObjectName" type="string">
		/// The name of an object which has been previously allocated
		/// somewhere in a DaVinci script, or which will be allocated
		/// in the script before this code is executed - which will
		/// provide the luminance for this image (and, in certain
		/// circumstances, the max and min adu properties).
		/// </param>
		/// <param name="colourObjectName" type="string">
		/// The name of an object which has been previously allocated
		/// somewhere in a DaVinci script, or which will be allocated
		/// in the script before this code is executed - which will
		/// provide the colour for this image (and, in certain
		/// circumstances, the max and min adu properties).
		/// </param>
		/// <param name="regenerateExistingFiles" type="bool">
		/// If this is true, the code will be generated to recreate
		/// the file even if it exists, otherwise the code to create
		/// it will not be generated if the file exists on the disk
		/// in any of the specified formats.
		/// </param>
		/// <returns>
		/// The code that will create a <see cref="LumaColourImage" />
		/// object.
		/// </returns>
		public string GetCreationScriptCodeFromObjectNames(
			string scriptTargetObjectName, string lumaObjectName,
			string colourObjectName, bool regenerateExistingFiles)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("# Create the '");
			sb.Append(ImageName);
			sb.Append("' luminance/colour image");
			sb.Append(Environment.NewLine);
			sb.Append("# Apply the colour of the '");
			sb.Append(colourObjectName);
			sb.Append("' object to the luminance of the '");
			sb.Append(lumaObjectName);
			sb.Append("' object");
			sb.Append(Environment.NewLine);

			string filePath = GetFilePathWithoutExtension();

			// This warning is written only when regeneration is forced and at least one output
			// variant is already present.
			if (regenerateExistingFiles == true
				&& AnyOutputFilesExist(filePath, OutputFormats) == true)
			{
				sb.Append("# Warning: one or more variations of " +
					"the target file already exist, but will be " +
					"overwritten as the option to regenerate " +
					"existing files is enabled.");
				sb.Append(Environment.NewLine);
				// Once set, this flag is never cleared by this class, so one overwriting
				// generation marks the instance for good.
				_WillOverwriteExistingData = true;
			}
			
			string tempColourblendObjectName = _TemporaryObjectNamePrefix
				+ "colourblend";

			// The template expands to "<target> = blendcolourrgb(luma,colour)". The object names
			// are substituted as they are, with no quoting.
			string scriptCode = _GenerateScriptCode.Replace("%LUMA%",
				lumaObjectName);
			scriptCode = scriptCode.Replace("%COLOUR%",
				colourObjectName);
			
			// The blend is assigned to a temporary object rather than to scriptTargetObjectName.
			// The target name is not used in the code emitted here.
			sb.Append(tempColourblendObjectName);
			sb.Append(scriptCode);
			sb.Append(Environment.NewLine);
			
			// Write the image out
			sb.Append(GetImageFileWriteCode(tempColourblendObjectName, regenerateExistingFiles));
			
			// Deallocate the object
			sb.Append(GetDeallocationScriptCode(tempColourblendObjectName));
			// The luma and colour objects are left for the caller to free.
			
			return sb.ToString();
		}
		/// <summary>
		/// Determines whether the luminance channel of this image is a
		/// <see cref="GreyscaleChannel" /> which may not be used as a
		/// luminance band.
		/// </summary>
		/// <returns>
		/// True if the luminance channel is a greyscale channel which
		/// may not be used as a luminance band, otherwise false.
		/// </returns>
		public override bool ContainsDisallowedChannels()
		{
			// A multi-channel luma never counts as disallowed. Only a greyscale channel is checked
			// through UseAsLumaBand.
			if (LumaChannel is GreyscaleChannel)
			{
				GreyscaleChannel channel = (GreyscaleChannel)LumaChannel;
				if (channel.UseAsLumaBand() == false)
				{
					return true;
				}
			}
			return false;
		}
	}
}
