/*
 * Checks each configuration reader against small XML files written for each test. The tests cover
 * the values a reader fills in, how it resolves named transformation profiles, and that a bad
 * value makes it throw ArgumentException. One test turns a configured band list into the actual
 * files of a scan directory, and one writes an options file and reads it back. The last test loads
 * the configuration files shipped with the program.
 */
using System;
using System.IO;
using System.Linq;
using GarvoVo.DaVinci;
using GarvoVo.DaVinci.TransformationProfiles;
using Xunit;

namespace TMSB.Tests
{
	public class ConfigurationTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so each test writes its files into a directory
		/// of its own.
		/// </summary>
		readonly string _Directory = TestFiles.NewDirectory();

		/// <summary>
		/// Defines three profiles: Clip, Centre, and Both, which lists Clip then Centre. Readers
		/// given this collection can resolve these names.
		/// </summary>
		TransformationProfileCollection Profiles()
		{
			return new TransformationProfileConfigurationFile(TestFiles.Config(_Directory, "TransformationProfileList",
				"<ClippingProfile><Name>Clip</Name><LowerBound>0.25</LowerBound></ClippingProfile>"
				+ "<NormalizationAboutArbitraryValueProfile><Name>Centre</Name><InputCenterPoint>0.5</InputCenterPoint><Stance>Aggressive</Stance></NormalizationAboutArbitraryValueProfile>"
				+ "<TransformationProfileCollection><Name>Both</Name><SubProfileName>Clip</SubProfileName><SubProfileName>Centre</SubProfileName></TransformationProfileCollection>")).TransformationProfiles;
		}

		[Fact]
		public void TransformationProfilesNestInTheirListOrder()
		{
			TransformationProfileCollection profiles = Profiles();

			// The first sub-profile listed ends up innermost: clip wraps x, and normalizeabout
			// wraps the clip. The string also pins every argument the reader writes for Centre
			// beyond its centre point, so any change to those shows up here.
			Assert.Equal("normalizeabout(clip(x, lower = 0.25), center = 0.5, independent = 0, lbound = 0, ubound = 1, steps = 100, backlash = 1, threshold = 0.05, threshrepeat = 3, searchwidth = 5)",
				profiles.GetTransformationProfile("Both").WrapScriptObjectInTransformationCode("x"));
			// A collection that names a profile the file does not define is rejected while the
			// file is read.
			Assert.Throws<ArgumentException>(() => new TransformationProfileConfigurationFile(TestFiles.Config(_Directory, "TransformationProfileList",
				"<TransformationProfileCollection><Name>Both</Name><SubProfileName>Missing</SubProfileName></TransformationProfileCollection>")));
		}

		[Fact]
		public void InputReaderFillsBandsAndRejectsBadCategory()
		{
			TMSBInputConfiguration input = new TMSBInputConfigurationFile(TestFiles.Config(_Directory, "Input",
				"<RedBandName>R</RedBandName><SpectralBands><SpectralBand><Number>2</Number><Name>R</Name><PrimaryFile>r*.tif</PrimaryFile>"
				+ "<PrimaryPlane>[0,0,1]</PrimaryPlane><Category>HumanVisible</Category><SpecialName>Red</SpecialName>"
				+ "<MutuallyExclusiveBand>G</MutuallyExclusiveBand><InputTransformation>Clip</InputTransformation></SpectralBand></SpectralBands>"), Profiles()).InputConfig;

			// The band is found through its SpecialName, not its Name, and its Clip input
			// transformation resolves only because Profiles() is passed in.
			SpectralBand band = input.GetSpecialSpectralBand(SpecialBandName.Red);
			Assert.Equal("R", input.RedBandName);
			Assert.Equal(2, band.BandNumber);
			Assert.Equal("r*.tif", band.BandData[0].FileName);
			Assert.True(band.IsMutuallyExclusiveWithBand("G"));
			Assert.Equal("clip(x, lower = 0.25)", band.InputTransformations.WrapScriptObjectInTransformationCode("x"));
			Assert.Single(input.GetBandsByCategory(BandCategory.HumanVisible));
			// An unknown Category is rejected even when no profile collection is given.
			Assert.Throws<ArgumentException>(() => new TMSBInputConfigurationFile(TestFiles.Config(_Directory, "Input",
				"<SpectralBands><SpectralBand><Name>R</Name><Category>Purple</Category></SpectralBand></SpectralBands>")));
		}

		[Fact]
		public void ActualizedInputTakesTheDirectorysFilesAndLeavesOutMissingBands()
		{
			TMSBInputConfiguration input = new TMSBInputConfigurationFile(TestFiles.Config(_Directory, "Input",
				"<SpectralBands><SpectralBand><Name>R</Name><PrimaryFile>*_red.tif</PrimaryFile></SpectralBand>"
				+ "<SpectralBand><Name>G</Name><PrimaryFile>green.tif</PrimaryFile><SecondaryFile>green_hi.tif</SecondaryFile></SpectralBand>"
				+ "<SpectralBand><Name>B</Name><PrimaryFile>blue.tif</PrimaryFile></SpectralBand></SpectralBands>")).InputConfig;
			// The scan directory holds files for b_red, a_red and green_hi, and nothing for green
			// or blue.
			string scan = TestFiles.BandDirectory(_Directory, "scan", "b_red", "a_red", "green_hi");

			TMSBInputConfiguration actual = TMSBInputConfiguration.CreateActualizedInputConfig(input, scan);

			// B has no file in the scan and is dropped, while R and G keep their configured order.
			Assert.Equal(new[] { "R", "G" }, actual.SpectralBands.Select(b => b.BandName));
			// Both b_red and a_red match *_red.tif, and a_red is chosen even though b_red was
			// created first.
			Assert.Equal(Path.Combine(scan, "a_red.tif"), actual.SpectralBands[0].GetPrimaryImageData().FileName);
			// G's primary green.tif is absent, so its secondary green_hi.tif is returned in its
			// place while HasPrimaryImage stays false.
			Assert.False(actual.SpectralBands[1].HasPrimaryImage);
			Assert.Equal(Path.Combine(scan, "green_hi.tif"), actual.SpectralBands[1].GetPrimaryImageData().FileName);
			// Actualizing leaves the pattern in the configuration passed in unchanged.
			Assert.Equal("*_red.tif", input.SpectralBands[0].BandData[0].FileName);
		}

		[Fact]
		public void OutputReaderReplacesTheFormatsAndRejectsAnUnknownOne()
		{
			TMSBOutputConfiguration output = new TMSBOutputConfigurationFile(TestFiles.Config(_Directory, "Output",
				"<OutputFormats><OutputFormat>tiff</OutputFormat><OutputFormat>JPEG</OutputFormat></OutputFormats><RenameRGBFiles>yes</RenameRGBFiles><OutputDirectoryName>Images</OutputDirectoryName>")).OutputConfig;

			// Format names are matched without regard to case, and the list holds exactly the two
			// formats given, in file order.
			Assert.Equal(new[] { ImageFormat.TIFF, ImageFormat.JPEG }, output.OutputFormats);
			// The value yes is read as true.
			Assert.True(output.RenameRGBFiles);
			Assert.Equal("Images", output.OutputDirectoryName);
			Assert.Throws<ArgumentException>(() => new TMSBOutputConfigurationFile(TestFiles.Config(_Directory, "Output", "<OutputFormats><OutputFormat>GIF</OutputFormat></OutputFormats>")));
		}

		[Fact]
		public void ColourReaderBuildsTintsAndGradientsAndRejectsOutOfRangeColour()
		{
			TMSBColourConfiguration colours = new TMSBColourConfigurationFile(TestFiles.Config(_Directory, "Colour",
				"<TintingColours><TintingColour><Name>Sea</Name><Format>Byte8</Format><Red>0</Red><Green>51</Green><Blue>255</Blue></TintingColour></TintingColours>"
				+ "<Gradients><Gradient><Name>Fire</Name><GradientColour><Position>65536</Position><Format>Float32</Format><Red>1</Red><Green>1</Green><Blue>0</Blue></GradientColour>"
				+ "<GradientColour><Position>1</Position><Format>Float32</Format><Red>0</Red><Green>0</Green><Blue>0</Blue></GradientColour></Gradient></Gradients>")).ColourConfig;

			// Byte8 components are scaled into the range 0 to 1: 51 / 255 gives the expected 0.2.
			Assert.Equal(0.2f, colours.GetTintingColour("Sea").Green);
			// The stops are given with position 65536 before position 1, and the expected line
			// fixes the exact creation code the gradient produces from them.
			Assert.Equal("g = cat({0, 0, 0, 0}, {1, 1, 1, 0}, axis = x)" + Environment.NewLine, colours.GetGradient("Fire").GetCreationScriptCode("g"));
			// A Float32 component of 2 is outside the accepted range and throws.
			Assert.Throws<ArgumentException>(() => new TMSBColourConfigurationFile(TestFiles.Config(_Directory, "Colour",
				"<TintingColours><TintingColour><Name>Bad</Name><Format>Float32</Format><Red>2</Red></TintingColour></TintingColours>")));
		}

		[Fact]
		public void ProcessingReaderFillsEachSectionAndRejectsAnInvalidCustomChannel()
		{
			TMSBProcessingConfiguration processing = new TMSBProcessingConfigurationFile(TestFiles.Config(_Directory, "Processing",
				"<GenerateDCSImages>false</GenerateDCSImages><GenerateStatisticalImageThreeChannelPermutationsUnrestricted>true</GenerateStatisticalImageThreeChannelPermutationsUnrestricted>"
				+ "<CustomThreeChannelImages><CustomThreeChannelImage><OutputTransformation>Clip</OutputTransformation></CustomThreeChannelImage></CustomThreeChannelImages><ScriptVariables><ScriptVariable><Name>Gain</Name><Value>2</Value></ScriptVariable></ScriptVariables>"
				+ "<CombinedBandChannels><CombinedChannel><BandCombineMethod>median</BandCombineMethod><OutputTransformation>Clip</OutputTransformation></CombinedChannel></CombinedBandChannels>"
				+ "<CustomGreyscaleChannels><CustomGreyscaleChannel><ChannelName>Sum</ChannelName><Type>CustomScriptCode</Type><CustomScriptCode>= %BandByName:A% * %Gain%</CustomScriptCode></CustomGreyscaleChannel></CustomGreyscaleChannels>"
				+ "<TintMapping><TintedChannel><ReferenceType>BandByName</ReferenceType><ChannelReference>A</ChannelReference><TintName>Sea</TintName></TintedChannel></TintMapping>"), Profiles()).ProcessingConfig;

			// Each assert checks one section of the file: the flag, script variables, combined
			// channels, custom greyscale channels, tint mappings and custom three-channel images.
			Assert.False(processing.GenerateDCSImages);
			Assert.Equal("2", processing.ScriptVariables[0].Value);
			// The method name median is matched without regard to case.
			Assert.Equal(BandCombineMethod.Median, processing.ChannelCombinationMethods[0].BandCombineMode);
			Assert.Equal(CustomGreyscaleChannelType.CustomScriptCode, processing.CustomGreyscaleChannelConfigurations[0].ChannelType);
			Assert.Equal("Sea", processing.TintMappings[0].TintName);
			Assert.True(processing.GenerateStatisticalImageThreeChannelPermutationsUnrestricted);
			// Only the Unrestricted flag is set in the file, yet the plain permutations flag reads
			// true as well.
			Assert.True(processing.GenerateStatisticalImageThreeChannelPermutations);
			Assert.Equal("clip(x, lower = 0.25)", processing.CustomThreeChannelImageConfigurations[0].OutputTransformations.WrapScriptObjectInTransformationCode("x"));
			// A BandCategory greyscale channel with no category given is rejected.
			Assert.Throws<ArgumentException>(() => new TMSBProcessingConfigurationFile(TestFiles.Config(_Directory, "Processing",
				"<CustomGreyscaleChannels><CustomGreyscaleChannel><ChannelName>Empty</ChannelName><Type>BandCategory</Type></CustomGreyscaleChannel></CustomGreyscaleChannels>")));
		}

		[Fact]
		public void ExecutionOptionsAreWrittenAndReadBack()
		{
			// Three option elements map onto properties with other names:
			// MaximumSimultaneousDirectories gives EngineThreadCount, IgnoreScriptErrors true
			// gives HaltOnErrors false, and LogLevel gives OutputLevel.
			TMSBEngineControllerConfigurationFile file = new TMSBEngineControllerConfigurationFile(TestFiles.Config(_Directory, "ExecutionOptions",
				"<ExecutionOptions><MaximumSimultaneousDirectories>3</MaximumSimultaneousDirectories><IgnoreScriptErrors>true</IgnoreScriptErrors><LogLevel>Verbose</LogLevel></ExecutionOptions>"));
			string copy = Path.Combine(_Directory, "copy.xml");

			file.WriteData(copy);
			TMSBEngineControllerConfigurationFile readBack = new TMSBEngineControllerConfigurationFile(copy);

			// The name and creation time held in the first file must come back unchanged after the
			// write and the read.
			Assert.Equal("Test ExecutionOptions", readBack.Name);
			Assert.Equal(new DateTime(2010, 1, 2, 3, 4, 5, DateTimeKind.Utc), readBack.Created);
			Assert.Equal(3, readBack.EngineControllerConfig.EngineThreadCount);
			Assert.False(readBack.EngineControllerConfig.HaltOnErrors);
			Assert.Equal(OutputLevel.Verbose, readBack.EngineControllerConfig.OutputLevel);
			Assert.Throws<ArgumentException>(() => new TMSBEngineControllerConfigurationFile(TestFiles.Config(_Directory, "ExecutionOptions",
				"<ExecutionOptions><LogLevel>Loud</LogLevel></ExecutionOptions>")));
		}

		[Fact]
		public void EveryKindHasAShippedFileThatItsReaderReads()
		{
			// Single() below fails unless exactly one file of each kind is found.
			TMSBConfigurationFile[] inputs = TMSBConfigurationFile.GetConfigurationFiles(false, TMSBConfigurationFileType.Input);
			TMSBConfigurationFile[] processing = TMSBConfigurationFile.GetConfigurationFiles(false, TMSBConfigurationFileType.Processing);
			TMSBConfigurationFile[] outputs = TMSBConfigurationFile.GetConfigurationFiles(false, TMSBConfigurationFileType.Output);
			TMSBConfigurationFile[] options = TMSBConfigurationFile.GetConfigurationFiles(false, TMSBConfigurationFileType.ExecutionOptions);

			// The profile and colour files are found through their fixed paths, not by kind.
			TransformationProfileCollection profiles = new TransformationProfileConfigurationFile(TMSBEngineControllerConfiguration.GetTransformationProfileConfigFilePath()).TransformationProfiles;
			Assert.True(new TMSBColourConfigurationFile(TMSBEngineControllerConfiguration.GetColourConfigFilePath()).ColourConfig.ContainsGradient("Heat"));
			Assert.Equal(4, new TMSBInputConfigurationFile(inputs.Single().FilePath, profiles).InputConfig.SpectralBands.Length);
			Assert.NotEmpty(new TMSBProcessingConfigurationFile(processing.Single().FilePath, profiles).ProcessingConfig.TintMappings);
			Assert.Equal(ImageFormat.PNG, new TMSBOutputConfigurationFile(outputs.Single().FilePath).OutputConfig.OutputFormats.Single());
			Assert.True(new TMSBEngineControllerConfigurationFile(options.Single().FilePath).EngineControllerConfig.ExecuteScripts);
			// The stream is read as UTF-16 text, and the file is looked up by its bare file name.
			using (StreamReader reader = new StreamReader(new TMSBConfigurationFile().GetConfigurationStream(Path.GetFileName(inputs[0].FilePath)), System.Text.Encoding.Unicode))
			{
				Assert.Contains("<Type>Input</Type>", reader.ReadToEnd());
			}
		}
	}
}
