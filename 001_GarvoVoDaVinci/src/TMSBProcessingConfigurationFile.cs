/*
 * Reads an XML processing configuration into a TMSBProcessingConfiguration: output flags, script
 * variables, statistical cubes, combined, calculated and custom channels, custom three-channel
 * images, DCS variations, and tint and gradient mappings. The constructors create the empty
 * configuration and keep the named transformation profiles, then call the inherited ReadData. The
 * ReadTypeSpecificData override walks the stream node by node, and a ConfigProcessingState value
 * tracks how deeply nested the reader is. Opening tags step into a section and then into an item
 * with fresh workspace objects, text fills the current workspace, and closing tags hand the
 * finished item to the configuration and step back out.
 */
using System;
using System.Xml;
using System.IO;

namespace GarvoVo.DaVinci
{
	/// <summary>
	/// Adds the processing-specific parsing to TMSBConfigurationFile; every parsed value is stored
	/// in the object exposed by ProcessingConfig.
	/// </summary>
	public class TMSBProcessingConfigurationFile : TMSBConfigurationFile
	{
		/// <summary>
		/// Where the parser is in the tag tree. Each ...Main value means inside a list section
		/// waiting for item tags, and its singular partner means inside one item. StatCubeMember is
		/// the only third level, nested inside StatCube. ColourImageOutputTransformations has no
		/// item level and goes straight back to Normal.
		/// </summary>
		protected enum ConfigProcessingState
		{
			Normal,
			ScriptVariablesMain,
			ScriptVariable,
			ColourImageOutputTransformations,
			StatCubesMain,
			StatCube,
			StatCubeMember,
			CalculatedChannelsMain,
			CalculatedChannel,
			CustomGreyscaleChannelMain,
			CustomGreyscaleChannel,
			CustomThreeChannelImagesMain,
			CustomThreeChannelImage,
			ChannelCombinationsMain,
			ChannelCombination,
			DCSSection,
			DCSVariation,
			TintMappingMain,
			TintMapping,
			GradientMappingMain,
			GradientMapping
		}

		/// <summary>
		/// Filled in place while parsing rather than built and assigned at the end, so items added
		/// before an exception stay in it.
		/// </summary>
		protected TMSBProcessingConfiguration _ProcessingConfig;
		public TMSBProcessingConfiguration ProcessingConfig
		{
			get { return _ProcessingConfig; }
			// Assigning a new object only swaps the reference; nothing is re-read into it.
			set { _ProcessingConfig = value; }
		}

		/// <summary>
		/// Named profiles that InputTransformation and OutputTransformation texts are looked up in.
		/// It is null when the single-argument constructor is used, and it is passed by ref to
		/// every lookup.
		/// </summary>
		protected TransformationProfileCollection _TransformationProfiles;

		/// <summary>
		/// Reads the file with no transformation profiles available for name lookups.
		/// </summary>
		public TMSBProcessingConfigurationFile(string configFileName)
			: this( configFileName, null ) { }

		public TMSBProcessingConfigurationFile(string configFileName, TransformationProfileCollection transformationProfiles)
		{
			// Both fields are set before ReadData is called, so any parsing it leads to has a
			// configuration to fill and a profile set to resolve names against.
			_ProcessingConfig = new TMSBProcessingConfiguration();
			_TransformationProfiles = transformationProfiles;
			ReadData(configFileName);
		}

		protected override void ReadTypeSpecificData(Stream sourceStream)
		{
			XmlTextReader configFileXml = new XmlTextReader(sourceStream);
			// With no resolver, external resources named by the document, such as an external DTD
			// or entity, are not fetched.
			configFileXml.XmlResolver = null;

			// Name of the most recent opening or closing tag. Text nodes are routed by it, so text
			// that follows a closing tag is matched against that closing tag's name.
			string currentElementID = "";
			// Parsing starts outside every section, where only top-level flags and section tags
			// are recognised.
			ConfigProcessingState state = ConfigProcessingState.Normal;

			// Workspace class for Script Variables
			ScriptVariable newVariable = new ScriptVariable();

			// Workspace class for StatCube and CCC.
			StatisticalCubeConfig currentStatCube = new StatisticalCubeConfig();
			// Input and output profile lists are gathered apart from the item and attached only
			// when the item's closing tag is reached.
			TransformationProfileCollection statCubeInputTransformations = new TransformationProfileCollection();
			TransformationProfileCollection statCubeOutputTransformations = new TransformationProfileCollection();

			// Workspace class for SGI and CBC
			CombinedBandConfig statGreyImage = new CombinedBandConfig();
			// A statistical greyscale image is a member of the current cube and is added to the
			// cube, not to the configuration.
			TransformationProfileCollection statGreyOutputTransformations = new TransformationProfileCollection();
			CombinedBandConfig combinedBands = new CombinedBandConfig();
			TransformationProfileCollection combinedChannelOutputTransformations = new TransformationProfileCollection();

			// Workspace class for CGC
			CustomGreyscaleChannelConfig customGreyscale = new CustomGreyscaleChannelConfig();
			TransformationProfileCollection customGreyOutputTransformations = new TransformationProfileCollection();
			TransformationProfileCollection customGreyInputTransformations = new TransformationProfileCollection();

			// Workspace class for C3C
			CustomThreeChannelImageConfig customThreeChannel = new CustomThreeChannelImageConfig();
			TransformationProfileCollection customThreeInputTransformations = new TransformationProfileCollection();
			TransformationProfileCollection customThreeOutputTransformations = new TransformationProfileCollection();

			// Workspace class for DCS Variations
			DCSParameterSet newDCSType = new DCSParameterSet();

			// Workspace classes for TM and GM
			TintMapping newTintMapping = new TintMapping();
			// Gradient mappings reuse the TintMapping type; the gradient name is stored in its
			// TintName.
			TintMapping newGradientMapping = new TintMapping();

			// Workspace classes for CCC
			CalculatedChannelCombinationConfig calcChanSet = new CalculatedChannelCombinationConfig();
			TransformationProfileCollection calculatedChannelInputTransformations = new TransformationProfileCollection();
			TransformationProfileCollection calculatedChannelOutputTransformations = new TransformationProfileCollection();

			// Read throws XmlException on malformed XML. That ends the parse, and items already
			// added stay in _ProcessingConfig.
			while (configFileXml.Read())
			{
				switch (configFileXml.NodeType)
				{
					// Opening tags only change state and replace workspaces; they never store
					// values themselves.
					case XmlNodeType.Element:
						currentElementID = configFileXml.Name;

						// A tag the current state doesn't recognise leaves the state unchanged.
						// This is how leaf tags such as Name or CubeName pass through and only
						// update currentElementID.
						switch (state)
						{
							// Only these section tags leave Normal. Any other tag keeps the state,
							// and its text is later checked against the Generate... flags.
							case ConfigProcessingState.Normal:
								#region Normal
								switch (currentElementID)
								{
									case "ScriptVariables":
										state = ConfigProcessingState.ScriptVariablesMain;
										break;

									case "ColourImageOutputTransformations":
										state = ConfigProcessingState.ColourImageOutputTransformations;
										break;

									case "StatisticalGreyscaleCubes":
										state = ConfigProcessingState.StatCubesMain;
										break;

									case "CustomGreyscaleChannels":
										state = ConfigProcessingState.CustomGreyscaleChannelMain;
										break;

									case "CombinedBandChannels":
										state = ConfigProcessingState.ChannelCombinationsMain;
										break;

									case "CalculatedChannelSets":
										state = ConfigProcessingState.CalculatedChannelsMain;
										break;

									case "CustomThreeChannelImages":
										state = ConfigProcessingState.CustomThreeChannelImagesMain;
										break;

									case "DCSVariations":
										state = ConfigProcessingState.DCSSection;
										break;

									case "TintMapping":
										state = ConfigProcessingState.TintMappingMain;
										break;

									case "GradientMapping":
										state = ConfigProcessingState.GradientMappingMain;
										break;
								}
								#endregion
								break;

							#region Script Variables
							case ConfigProcessingState.ScriptVariablesMain:
								switch (currentElementID)
								{
									case "ScriptVariable":
										// A new object for each item keeps values from the
										// previous variable from carrying over.
										newVariable = new ScriptVariable();
										state = ConfigProcessingState.ScriptVariable;
										break;
								}
								break;
							#endregion

							#region Statistical Greyscale Cubes
							case ConfigProcessingState.StatCubesMain:
								// Same value as currentElementID, which was set just above.
								switch (configFileXml.Name)
								{
									case "StatisticalGreyscaleCube":
										// Cube and both profile lists are replaced together, so
										// one cube's transformations never reach the next.
										currentStatCube = new StatisticalCubeConfig();
										statCubeInputTransformations = new TransformationProfileCollection();
										statCubeOutputTransformations = new TransformationProfileCollection();
										state = ConfigProcessingState.StatCube;
										break;
								}
								break;

							case ConfigProcessingState.StatCube:
								switch (configFileXml.Name)
								{
									// Entering a member keeps currentStatCube live, so the
									// member's closing tag can attach it to the cube it sits in.
									case "StatisticalGreyscaleImage":
										statGreyImage = new CombinedBandConfig();
										statGreyOutputTransformations = new TransformationProfileCollection();
										state = ConfigProcessingState.StatCubeMember;
										break;
								}
								break;
							#endregion

							#region Channel Combination Methods
							case ConfigProcessingState.ChannelCombinationsMain:
								// Fresh band configuration and output list per CombinedChannel;
								// combined channels have no input list.
								if ( currentElementID== "CombinedChannel" )
								{
									combinedBands = new CombinedBandConfig();
									combinedChannelOutputTransformations = new TransformationProfileCollection();
									state = ConfigProcessingState.ChannelCombination;
								}
								break;
							#endregion

							#region Custom Calculated Channels
							case ConfigProcessingState.CalculatedChannelsMain:
								if (currentElementID == "CalculatedChannelSet")
								{
									// Each CalculatedChannelSet starts with a new configuration
									// and new input and output lists.
									calcChanSet = new CalculatedChannelCombinationConfig();
									calculatedChannelOutputTransformations = new TransformationProfileCollection();
									calculatedChannelInputTransformations = new TransformationProfileCollection();

									state = ConfigProcessingState.CalculatedChannel;
								}
								break;
							#endregion

							#region Custom Greyscale Channels
							case ConfigProcessingState.CustomGreyscaleChannelMain:
								if ( currentElementID== "CustomGreyscaleChannel" )
								{
									// Fresh channel and both profile lists per
									// CustomGreyscaleChannel tag.
									customGreyscale = new CustomGreyscaleChannelConfig();
									customGreyOutputTransformations = new TransformationProfileCollection();
									customGreyInputTransformations = new TransformationProfileCollection();
									state = ConfigProcessingState.CustomGreyscaleChannel;
								}
								break;
							#endregion

							#region Custom Three Channel Images
							case ConfigProcessingState.CustomThreeChannelImagesMain:
								if ( currentElementID== "CustomThreeChannelImage" )
								{
									// Fresh image configuration and lists per
									// CustomThreeChannelImage tag.
									customThreeChannel = new CustomThreeChannelImageConfig();
									customThreeInputTransformations = new TransformationProfileCollection();
									customThreeOutputTransformations = new TransformationProfileCollection();
									state = ConfigProcessingState.CustomThreeChannelImage;
								}
								break;
							#endregion

							#region DCS Variations
							case ConfigProcessingState.DCSSection:
								if ( currentElementID== "DCSVariation" )
								{
									// DCS variations carry no profile lists; only the parameter
									// set is replaced.
									state = ConfigProcessingState.DCSVariation;
									newDCSType = new DCSParameterSet();
								}
								break;
							#endregion

							#region TM and GM
							case ConfigProcessingState.TintMappingMain:
								// Tint mappings are items named TintedChannel inside the
								// TintMapping section.
								if ( currentElementID== "TintedChannel" )
								{
									state = ConfigProcessingState.TintMapping;
									newTintMapping = new TintMapping();
								}
								break;

							case ConfigProcessingState.GradientMappingMain:
								// Gradient mappings are items named GradientMappedChannel inside
								// the GradientMapping section.
								if ( currentElementID== "GradientMappedChannel" )
								{
									state = ConfigProcessingState.GradientMapping;
									newGradientMapping = new TintMapping();
								}
								break;
							#endregion
						}
						break;

					// A closing tag acts only when its name is the element that opened the current
					// state. Closing tags of leaf elements fall through with no effect.
					case XmlNodeType.EndElement:
						currentElementID = configFileXml.Name;

						switch (state)
						{
							#region Script Variables
							case ConfigProcessingState.ScriptVariablesMain:
								if ( currentElementID== "ScriptVariables" )
								{
									state = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.ScriptVariable:
								if ( currentElementID== "ScriptVariable" )
								{
									// Added when the item closes, after its Name and Value text
									// have been read.
									_ProcessingConfig.ScriptVariables.Add(newVariable);
									state = ConfigProcessingState.ScriptVariablesMain;
								}
								break;
							#endregion

							#region Colour Image Output Transformations Stuff
							// Profiles for this section were added straight to the configuration
							// as they were read, so closing only returns to Normal.
							case ConfigProcessingState.ColourImageOutputTransformations:
								if ( currentElementID== "ColourImageOutputTransformations" )
								{
									state = ConfigProcessingState.Normal;
								}
								break;
							#endregion

							#region Statistical Greyscale Cubes
							case ConfigProcessingState.StatCubesMain:
								if ( currentElementID== "StatisticalGreyscaleCubes" )
								{
									state = ConfigProcessingState.Normal;
								}
								break;

							// Trace for
							// <StatisticalGreyscaleCubes><StatisticalGreyscaleCube><CubeName>A</CubeName></StatisticalGreyscaleCube></StatisticalGreyscaleCubes>:
							// the opening tags go Normal, StatCubesMain, StatCube; the text "A"
							// arrives with currentElementID CubeName; this closing tag attaches
							// the lists, adds the cube and returns to StatCubesMain; the outer
							// closing tag returns to Normal.
							case ConfigProcessingState.StatCube:
								if ( currentElementID== "StatisticalGreyscaleCube" )
								{
									currentStatCube.InputTransformations = statCubeInputTransformations;
									currentStatCube.OutputTransformations = statCubeOutputTransformations;
									_ProcessingConfig.AddStatisticalCubeConfiguration( currentStatCube );
									state = ConfigProcessingState.StatCubesMain;
								}
								break;

							case ConfigProcessingState.StatCubeMember:
								if ( currentElementID== "StatisticalGreyscaleImage" )
								{
									// The member is added to the cube, which is itself added only
									// when the cube closes, so members must close before their
									// cube.
									statGreyImage.OutputTransformations = statGreyOutputTransformations;
									currentStatCube.AddStatisticalGreyscaleConfiguration( statGreyImage );
									state = ConfigProcessingState.StatCube;
								}
								break;
							#endregion

							#region Custom Greyscale Channels
							case ConfigProcessingState.CustomGreyscaleChannelMain:
								if ( currentElementID== "CustomGreyscaleChannels" )
								{
									state = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.CustomGreyscaleChannel:
								if ( currentElementID== "CustomGreyscaleChannel" )
								{
									// An invalid channel stops the whole parse with an exception
									// naming the channel. Channels added before it remain in the
									// configuration.
									if (!customGreyscale.IsValidConfiguration())
									{
										throw new ArgumentException("The custom greyscale channel definition '" + customGreyscale.ChannelName + "' is not valid. Please double-check the XML configuration.");
									}
									// Profile lists are attached only after validation passes.
									customGreyscale.InputTransformations = customGreyInputTransformations;
									customGreyscale.OutputTransformations = customGreyOutputTransformations;
									_ProcessingConfig.AddCustomGreyscaleChannelConfig( customGreyscale );
									state = ConfigProcessingState.CustomGreyscaleChannelMain;
								}
								break;
							#endregion

							#region Custom Three Channel Images
							case ConfigProcessingState.CustomThreeChannelImagesMain:
								if ( currentElementID== "CustomThreeChannelImages" )
								{
									state = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.CustomThreeChannelImage:
								if ( currentElementID== "CustomThreeChannelImage" )
								{
									customThreeChannel.InputTransformations = customThreeInputTransformations;
									customThreeChannel.OutputTransformations = customThreeOutputTransformations;
									_ProcessingConfig.AddCustomThreeChannelImageConfig( customThreeChannel );
									state = ConfigProcessingState.CustomThreeChannelImagesMain;
								}
								break;
							#endregion

							#region Channel Combination Methods
							case ConfigProcessingState.ChannelCombinationsMain:
								if ( currentElementID== "CombinedBandChannels" )
								{
									state = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.CalculatedChannelsMain:
								if ( currentElementID== "CalculatedChannelSets" )
								{
									state = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.CalculatedChannel:
								if ( currentElementID== "CalculatedChannelSet" )
								{
									// The state is reset before the add, which has no effect on
									// the add; both happen on the same closing tag.
									state = ConfigProcessingState.CalculatedChannelsMain;
									calcChanSet.InputTransformations = calculatedChannelInputTransformations;
									calcChanSet.OutputTransformations = calculatedChannelOutputTransformations;
									_ProcessingConfig.AddCalculatedChannelConfiguration( calcChanSet );
								}
								break;

							case ConfigProcessingState.ChannelCombination:
								if ( currentElementID== "CombinedChannel" )
								{
									// Only an output list exists for combined channels.
									combinedBands.OutputTransformations = combinedChannelOutputTransformations;
									_ProcessingConfig.AddChannelCombinationMethod( combinedBands );
									state = ConfigProcessingState.ChannelCombinationsMain;
								}
								break;
							#endregion

							#region DCS Variations
							case ConfigProcessingState.DCSSection:
								if ( currentElementID== "DCSVariations" )
								{
									state = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.DCSVariation:
								if ( currentElementID== "DCSVariation" )
								{
									// The parameter set is added as built from the variation's
									// child tags.
									_ProcessingConfig.AddDCSType( newDCSType );
									state = ConfigProcessingState.DCSSection;
								}
								break;
							#endregion

							#region TM and GM
							case ConfigProcessingState.TintMappingMain:
								if ( currentElementID== "TintMapping" )
								{
									state = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.TintMapping:
								if ( currentElementID== "TintedChannel" )
								{
									state = ConfigProcessingState.TintMappingMain;
									// Added on the TintedChannel closing tag, after its reference,
									// tint name and flags were read.
									_ProcessingConfig.AddTintMapping( newTintMapping );
								}
								break;

							case ConfigProcessingState.GradientMappingMain:
								if ( currentElementID== "GradientMapping" )
								{
									state = ConfigProcessingState.Normal;
								}
								break;

							case ConfigProcessingState.GradientMapping:
								if ( currentElementID== "GradientMappedChannel" )
								{
									state = ConfigProcessingState.GradientMappingMain;
									// Added on the GradientMappedChannel closing tag.
									_ProcessingConfig.AddGradientMapping( newGradientMapping );
								}
								break;
							#endregion
						}
						break;

					// Values come only from Text nodes. Attributes are never consulted, and
					// whitespace, CDATA and comment nodes are other node types and are skipped.
					// The text is trimmed once here, for every branch below.
					case XmlNodeType.Text:
						string sTemp = configFileXml.Value.Trim();

						switch (state)
						{
							#region Normal
							// These flags are read only in Normal, so a flag tag placed inside a
							// section is ignored.
							case ConfigProcessingState.Normal:
								switch (currentElementID)
								{
									case "GenerateStatisticalChannels":
										// Each flag's text is converted by the base class's
										// StringToBool.
										_ProcessingConfig.GenerateStatisticalChannels = base.StringToBool(sTemp);
										break;

									case "GenerateCalculatedChannels":
										_ProcessingConfig.GenerateCalculatedChannels = base.StringToBool(sTemp);
										break;

									case "GenerateCustomChannels":
										_ProcessingConfig.GenerateCustomChannels = base.StringToBool(sTemp);
										break;

									case "GenerateTintedImages":
										_ProcessingConfig.GenerateTintedImages = base.StringToBool(sTemp);
										break;

									case "GenerateGradientImages":
										_ProcessingConfig.GenerateGradientImages = base.StringToBool(sTemp);
										break;

									case "GenerateThreeChannelImages":
										_ProcessingConfig.GenerateThreeChannelImages = base.StringToBool(sTemp);
										break;

									#region Individual Three Channel Classes
									case "GenerateStandardThreeChannelImages":
										_ProcessingConfig.GenerateStandardThreeChannelImages = base.StringToBool(sTemp);
										break;

									case "GenerateCustomThreeChannelImages":
										_ProcessingConfig.GenerateCustomThreeChannelImages = base.StringToBool(sTemp);
										break;

									case "GenerateCalculatedThreeChannelImages":
										_ProcessingConfig.GenerateCalculatedThreeChannelImages = base.StringToBool(sTemp);
										break;
									#endregion

									case "GenerateLumaColourImages":
										_ProcessingConfig.GenerateLumaColourImages = base.StringToBool(sTemp);
										break;

									case "GenerateDCSImages":
										_ProcessingConfig.GenerateDCSImages = base.StringToBool(sTemp);
										break;

									case "GenerateStatisticalImageThreeChannelPermutations":
										_ProcessingConfig.GenerateStatisticalImageThreeChannelPermutations = base.StringToBool(sTemp);
										break;

									case "GenerateStatisticalImageThreeChannelPermutationsUnrestricted":
										_ProcessingConfig.GenerateStatisticalImageThreeChannelPermutationsUnrestricted = base.StringToBool(sTemp);
										break;

									#region Luma Colour Types to Generate
									case "GenerateLumaColourVariationsFromIndividualBands":
										_ProcessingConfig.GenerateLumaColourVariationsFromIndividualBands = base.StringToBool(sTemp);
										break;

									case "GenerateLumaColourVariationsFromCombinedChannels":
										_ProcessingConfig.GenerateLumaColourVariationsFromCombinedChannels = base.StringToBool(sTemp);
										break;

									case "GenerateLumaColourVariationsFromStatisticalChannels":
										_ProcessingConfig.GenerateLumaColourVariationsFromStatisticalChannels = base.StringToBool(sTemp);
										break;

									case "GenerateLumaColourVariationsFromThreeChannelImages":
										_ProcessingConfig.GenerateLumaColourVariationsFromThreeChannelImages = base.StringToBool(sTemp);
										break;

									case "GenerateLumaColourVariationsFromCustomThreeChannelImages":
										_ProcessingConfig.GenerateLumaColourVariationsFromCustomThreeChannelImages = base.StringToBool(sTemp);
										break;

									case "GenerateLumaColourVariationsFromTintedImages":
										_ProcessingConfig.GenerateLumaColourVariationsFromTintedImages = base.StringToBool(sTemp);
										break;

									case "GenerateLumaColourVariationsFromGradientMappedImages":
										_ProcessingConfig.GenerateLumaColourVariationsFromGradientMappedImages = base.StringToBool(sTemp);
										break;

									case "GenerateLumaColourVariationsFromDCSImages":
										_ProcessingConfig.GenerateLumaColourVariationsFromDCSImages = base.StringToBool(sTemp);
										break;
									#endregion

									#region DCS Types to Generate
									case "GenerateDCSImagesFromIndividualChannels":
										_ProcessingConfig.GenerateDCSImagesFromIndividualChannels = base.StringToBool(sTemp);
										break;

									case "GenerateDCSImagesFromCombinedChannels":
										_ProcessingConfig.GenerateDCSImagesFromCombinedChannels = base.StringToBool(sTemp);
										break;

									case "GenerateDCSImagesFromCustomThreeChannelImages":
										_ProcessingConfig.GenerateDCSImagesFromCustomThreeChannelImages = base.StringToBool(sTemp);
										break;
									#endregion

									case "GenerateDCSEnhancedContrast":
										_ProcessingConfig.GenerateDCSEnhancedContrast = base.StringToBool(sTemp);
										break;
								}
								break;
							#endregion

							#region Script Variables
							case ConfigProcessingState.ScriptVariable:
								switch (currentElementID)
								{
									case "Name":
										// If Name or Value appears twice in one variable, the
										// later text wins.
										newVariable.Name = sTemp.Trim();
										break;

									case "Value":
										newVariable.Value = sTemp.Trim();
										break;
								}
								break;
							#endregion

							#region Colour Image Output Transformations Stuff
							case ConfigProcessingState.ColourImageOutputTransformations:
								switch (currentElementID)
								{
									case "OutputTransformation":
										string sProfileName = sTemp.Trim();

										// The cube-wide list lives on the configuration itself, so
										// entries are added directly while reading rather than
										// gathered and attached at a closing tag.
										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref this._TransformationProfiles,
											ref this._ProcessingConfig.ColourImageOutputTransformations,
											sProfileName, "The cube-wide colour image output transformation list");
										break;
								}
								break;
							#endregion

							#region Statistical Greyscale Cubes
							case ConfigProcessingState.StatCube:
								switch (currentElementID)
								{
									case "CubeName":
										// Stored untrimmed beyond the trim already applied to
										// sTemp; a repeated CubeName overwrites the earlier one.
										currentStatCube.CubeName = sTemp;
										break;

									case "WindowSize":
										// Converted with FormatConverter.StringToInt.
										currentStatCube.WindowSize = GarvoVo.Utility.FormatConverter.StringToInt( sTemp );
										break;

									case "UseAsThreeChannelChannels":
										currentStatCube.UseAsThreeChannelChannels = base.StringToBool( sTemp );
										break;

									case "InputTransformation":
										string sInputProfileName = sTemp.Trim();

										// The description uses the cube name read so far, so if
										// this tag comes before CubeName the description shows the
										// earlier value.
										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref this._TransformationProfiles,
											ref statCubeInputTransformations,
											sInputProfileName, "The input transformation list for the statistical greyscale cube '" + currentStatCube.CubeName + "'");
										break;

									case "OutputTransformation":
										string sOutputProfileName = sTemp.Trim();

										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref this._TransformationProfiles,
											ref statCubeOutputTransformations,
											sOutputProfileName, "The output transformation list for the statistical greyscale cube '" + currentStatCube.CubeName + "'");
										break;
								}
								break;

							case ConfigProcessingState.StatCubeMember:
								switch (currentElementID)
								{
									case "BandCombineMethod":
										// The text is mapped to a combine mode by
										// GreyscaleChannel.GetBandCombineMethodFromString.
										statGreyImage.BandCombineMode = GreyscaleChannel.GetBandCombineMethodFromString(sTemp);
										break;

									case "UseAsLuminanceChannel":
										statGreyImage.UseAsLuminanceChannel = base.StringToBool(sTemp);
										break;

									case "OutputTransformation":

										string sProfileName = sTemp.Trim();

										// Member-specific output profiles are collected apart from
										// the cube's own output list.
										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref this._TransformationProfiles,
											ref statGreyOutputTransformations,
											sProfileName, "The output transformation list specific to one member of the statistical greyscale cube '" + currentStatCube.CubeName + "'");

										break;
								}
								break;
							#endregion

							#region Calculated Channels
							case ConfigProcessingState.CalculatedChannel:
								switch (currentElementID)
								{
									case "Name":
										calcChanSet.CombinationConfigName = sTemp.Trim();
										break;

									case "CombinationMethod":
										// Converted by
										// CalculatedChannelCombinationMethodFromString; the result
										// also labels the profile descriptions below.
										calcChanSet.CombineMethod = CalculatedChannelCombinationConfig.CalculatedChannelCombinationMethodFromString(sTemp);
										break;

									case "MaxRecursionDepth":
										// Converted with FormatConverter.StringToInt.
										calcChanSet.MaxRecursionDepth = GarvoVo.Utility.FormatConverter.StringToInt(sTemp);
										break;

									case "GenerateReciprocal":
										calcChanSet.GenerateReciprocal = base.StringToBool( sTemp );
										break;

									case "InputTransformation":
										string sInputProfileName = sTemp.Trim();

										// The description uses CombineMethod as set at this
										// moment, so a transformation tag placed before
										// CombinationMethod is labelled with the earlier value.
										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref this._TransformationProfiles,
											ref calculatedChannelInputTransformations,
											sInputProfileName, "The input transformation list for the combined channel configuration '" + calcChanSet.CombineMethod.ToString() + "'");

										break;

									case "OutputTransformation":
										string sOutputProfileName = sTemp.Trim();

										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref this._TransformationProfiles,
											ref calculatedChannelOutputTransformations,
											sOutputProfileName, "The output transformation list for the combined channel configuration '" + calcChanSet.CombineMethod.ToString() + "'");

										break;

									case "UseAsLuminanceChannel":
										calcChanSet.UseAsLuminanceChannel = base.StringToBool( sTemp );
										break;

									case "UseAsStandardThreeChannelChannel":
										calcChanSet.UseAsStandardThreeChannelChannel = base.StringToBool( sTemp );
										break;

									case "GenerateThreeChannelSimilarMotion":
										calcChanSet.GenerateThreeChannelSimilarMotion = base.StringToBool( sTemp );
										break;

									case "GenerateThreeChannelObliqueMotion":
										calcChanSet.GenerateThreeChannelObliqueMotion = base.StringToBool( sTemp );
										break;

									case "GenerateThreeChannelOtherPermutations":
										calcChanSet.GenerateThreeChannelOtherPermutations = base.StringToBool( sTemp );
										break;

									case "GenerateThreeChannelReciprocal":
										calcChanSet.GenerateThreeChannelReciprocal = base.StringToBool( sTemp );
										break;

									case "UseThreeChannelPermuatationsInLumaColourImages":
										calcChanSet.UseThreeChannelPermuatationsInLumaColourImages = base.StringToBool( sTemp );
										break;
								}
								break;
							#endregion

							#region Custom Greyscale Channels
							case ConfigProcessingState.CustomGreyscaleChannel:
								switch (currentElementID)
								{
									case "ChannelName":
										// Used in the validation message on the closing tag and in
										// the profile descriptions below.
										customGreyscale.ChannelName = sTemp;
										break;

									case "Type":
										// Converted by CustomGreyscaleChannelTypeFromString.
										customGreyscale.ChannelType = CustomGreyscaleChannelConfig.CustomGreyscaleChannelTypeFromString(sTemp);
										break;

									case "CategoryName":
										// The CategoryName text is mapped by
										// SpectralBand.BandCategoryFromString and stored as
										// Category.
										customGreyscale.Category = SpectralBand.BandCategoryFromString( sTemp );
										break;

									case "CustomScriptCode":
										// Script code is stored as trimmed text with no further
										// checking here.
										customGreyscale.CustomScriptCode = sTemp;
										break;

									case "BandCombineMethod":
										customGreyscale.BandCombineMode = GreyscaleChannel.GetBandCombineMethodFromString(sTemp);
										break;

									case "UseAsLuminanceChannel":
										customGreyscale.UseAsLuminanceChannel = base.StringToBool( sTemp );
										break;

									case "UseAsThreeChannelChannel":
										customGreyscale.UseAsThreeChannelChannel = base.StringToBool( sTemp );
										break;

									case "InputTransformation":
										string sInputProfileName = sTemp.Trim();

										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref this._TransformationProfiles,
											ref customGreyInputTransformations,
											sInputProfileName, "The input transformation list for the custom greyscale channel '" + customGreyscale.ChannelName + "'");

										break;

									case "OutputTransformation":
										string sOutputProfileName = sTemp.Trim();

										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref this._TransformationProfiles,
											ref customGreyOutputTransformations,
											sOutputProfileName, "The output transformation list for the custom greyscale channel '" + customGreyscale.ChannelName + "'");
										
										break;
								}
								break;
							#endregion

							#region Custom Three Channel Images
							case ConfigProcessingState.CustomThreeChannelImage:
								switch (currentElementID)
								{
									case "UserDefinedName":
										// Used as the label in the profile descriptions below.
										customThreeChannel.UserDefinedName = sTemp;
										break;

									case "RedChannelName":
										// Red, green and blue are stored as channel names only;
										// nothing here checks that those channels exist.
										customThreeChannel.RedChannelName = sTemp;
										break;

									case "GreenChannelName":
										customThreeChannel.GreenChannelName = sTemp;
										break;

									case "BlueChannelName":
										customThreeChannel.BlueChannelName = sTemp;
										break;

									case "InputTransformation":
										string sInputProfileName = sTemp.Trim();

										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref this._TransformationProfiles,
											ref customThreeInputTransformations,
											sInputProfileName, "The input transformation list for the custom three-channel image '" + customThreeChannel.UserDefinedName + "'");
										break;

									case "OutputTransformation":
										string sOutputProfileName = sTemp.Trim();

										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref this._TransformationProfiles,
											ref customThreeOutputTransformations,
											sOutputProfileName, "The output transformation list for the custom three-channel image '" + customThreeChannel.UserDefinedName + "'");
										break;

									case "IncludeInSecondOrderImages":
										customThreeChannel.IncludeInSecondOrderImages = base.StringToBool( sTemp );
										break;
								}
								break;
							#endregion

							#region Channel Combination Methods
							case ConfigProcessingState.ChannelCombination:
								switch (currentElementID)
								{
									case "BandCombineMethod":
										combinedBands.BandCombineMode = GreyscaleChannel.GetBandCombineMethodFromString(sTemp);
										break;

									case "UseAsLuminanceChannel":
										combinedBands.UseAsLuminanceChannel = base.StringToBool(sTemp);
										break;

									case "OutputTransformation":
										string sProfileName = sTemp.Trim();

										// The description uses the combine mode read so far, so
										// tag order affects the label.
										TransformationProfileCollection.AddTransformationProfileIfItExists(
											ref this._TransformationProfiles,
											ref combinedChannelOutputTransformations,
											sProfileName, "The output transformation list for the channel combination method '" + combinedBands.BandCombineMode.ToString() + "'");

										break;

								}
								break;
							#endregion

							#region DCS Variations
							case ConfigProcessingState.DCSVariation:
								switch (currentElementID)
								{
									case "DCSType":
										// DCS mode and colour space are each parsed by their own
										// DCSParameterSet converter.
										newDCSType.Mode = DCSParameterSet.DCSModeFromString(sTemp);
										break;

									case "ColourSpace":
										newDCSType.ColourSpace = DCSParameterSet.DCSColourSpaceFromString(sTemp);
										break;

									case "SubSectionSize":
										// SubSectionSize text is parsed as a float and stored in
										// RDCSSectionPercent.
										newDCSType.RDCSSectionPercent = GarvoVo.Utility.FormatConverter.StringToFloat( sTemp );
										break;

									case "Ignore":
										// Ignore and Variance are parsed as floats with
										// FormatConverter.StringToFloat.
										newDCSType.Ignore = GarvoVo.Utility.FormatConverter.StringToFloat( sTemp );
										break;

									case "Variance":
										newDCSType.Variance = GarvoVo.Utility.FormatConverter.StringToFloat( sTemp );
										break;

									case "UseInStandardLumaColourImages":
										newDCSType.UseInStandardLumaColourImages = base.StringToBool( sTemp );
										break;

									case "UseInDCSEnhancedContrast":
										newDCSType.UseInDCSEnhancedContrast = base.StringToBool( sTemp );
										break;
								}
								break;
							#endregion

							#region TM and GM
							case ConfigProcessingState.TintMapping:
								switch (currentElementID)
								{
									case "ReferenceType":
										// The reference type and name are written into the
										// mapping's Channel object.
										newTintMapping.Channel.ReferenceType = CustomChannelReference.CustomChannelReferenceTypeFromString(sTemp);
										break;

									case "ChannelReference":
										newTintMapping.Channel.ReferenceName = sTemp;
										break;

									case "TintName":
										newTintMapping.TintName = sTemp;
										break;

									case "IncludeInSecondOrderImages":
										// Only tint mappings read IncludeInSecondOrderImages; the
										// gradient branch has no such tag.
										newTintMapping.IncludeInSecondOrderImages = base.StringToBool(sTemp);
										break;
								}
								break;

							case ConfigProcessingState.GradientMapping:
								switch (currentElementID)
								{
									case "ReferenceType":
										// Same reference handling as tint mappings, on the
										// gradient workspace.
										newGradientMapping.Channel.ReferenceType = CustomChannelReference.CustomChannelReferenceTypeFromString(sTemp);
										break;

									case "ChannelReference":
										newGradientMapping.Channel.ReferenceName = sTemp;
										break;

									case "GradientName":
										// GradientName text is stored in the shared type's
										// TintName property.
										newGradientMapping.TintName = sTemp;
										break;
								}
								break;
							#endregion
						}
						break;


					case XmlNodeType.Attribute:
						break;
				}
			}
		}
	}
}
