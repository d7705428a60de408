/*
 * Checks the image model that turns configuration into DaVinci script text, without running any
 * script. Each test writes a small configuration set and builds an ImageCube over a scan directory
 * with bands A, B and C. It generates the cube's channels and permutations, then inspects image
 * names or the script code that a channel, set or image returns. xUnit creates a new class
 * instance for each test, so _Directory is a fresh temp directory every time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using GarvoVo.DaVinci;
using Xunit;

namespace TMSB.Tests
{
	public class ImageModelTests
	{
		readonly string _Directory = TestFiles.NewDirectory();

		/// <summary>
		/// Builds the cube of a directory holding the bands A, B and C, as an engine does.
		/// </summary>
		ImageCube Cube(string processingBody, string outputBody)
		{
			// processingBody fills the processing file. The output file is then rewritten from
			// outputBody at the same Output.xml path, replacing the one SmallConfiguration wrote.
			TMSBEngineControllerConfiguration config = TestFiles.SmallConfiguration(_Directory, processingBody);
			string scan = TestFiles.BandDirectory(_Directory, "scan", "A", "B", "C");
			// scan/Out is created here beforehand and handed to the cube as its output directory.
			Directory.CreateDirectory(Path.Combine(scan, "Out"));
			TransformationProfileCollection profiles = new TransformationProfileConfigurationFile(config.TransformationProfileConfigFilePath).TransformationProfiles;
			ImageCube cube = new ImageCube(null, scan, Path.Combine(scan, "Out"), profiles,
				new TMSBInputConfigurationFile(config.InputConfigFilePath).InputConfig,
				new TMSBColourConfigurationFile(config.ColourConfigFilePath).ColourConfig,
				new TMSBProcessingConfigurationFile(config.ProcessingConfigFilePath, profiles).ProcessingConfig,
				new TMSBOutputConfigurationFile(TestFiles.Config(_Directory, "Output", outputBody)).OutputConfig);
			// Channels are generated first, then the permutations, in that order.
			cube.GenerateChannels();
			cube.GeneratePermutations();
			return cube;
		}

		[Fact]
		public void CubeNamesTheChannelsAndImagesTheConfigurationAsksFor()
		{
			ImageCube cube = Cube("<CombinedBandChannels><CombinedChannel><BandCombineMethod>Average</BandCombineMethod></CombinedChannel></CombinedBandChannels>"
				+ "<CustomGreyscaleChannels><CustomGreyscaleChannel><ChannelName>Twice A</ChannelName><Type>CustomScriptCode</Type><CustomScriptCode>= %BandByName:A% * 2</CustomScriptCode></CustomGreyscaleChannel></CustomGreyscaleChannels>"
				+ "<TintMapping><TintedChannel><ReferenceType>BandByName</ReferenceType><ChannelReference>B</ChannelReference><TintName>Sepia</TintName></TintedChannel></TintMapping>"
				+ "<ColourImageOutputTransformations><OutputTransformation>Normalize</OutputTransformation></ColourImageOutputTransformations>",
				"<RenameRGBFiles>false</RenameRGBFiles>");

			// Expected: each band, the Average of each pair and of all three, and the custom
			// channel. The actual names are sorted ordinally by the OrderBy extension, and the
			// expected list is already in that order, so generation order does not matter.
			Assert.Equal(new[] { "A", "A+B+C-Average", "A+B-Average", "A+C-Average", "B", "B+C-Average", "C", "Twice A" },
				cube.GetSortedGreyscaleChannels().Select(c => c.ImageName).ToArray().OrderBy());
			// Three bands give one three-channel image, named from the band order A, B, C.
			Assert.Equal("FC-3C-A-B-C", cube.ThreeChannelImages.Single().ImageName);
			// The tint mapping of B with Sepia yields one tinted channel.
			Assert.Equal("FC-Tn-B-Sepia", cube.TintedChannels.Single().ImageName);
			// The Normalize transformation must be applied to the variable just before it is
			// written.
			Assert.Contains("t = normalize(t)" + Environment.NewLine + "write(t, ", cube.ThreeChannelImages.Single().GetCreationScriptCode("t", false));
		}

		[Fact]
		public void TwoBandChannelReadsBothBandsAndWritesEachFormat()
		{
			ImageCube cube = Cube("", "<OutputFormats><OutputFormat>PNG</OutputFormat><OutputFormat>TIFF</OutputFormat></OutputFormats>");
			SpectralBand[] bands = cube.GetSortedBands();
			// A Difference channel of the first and third sorted bands, A and C, writing both PNG
			// and TIFF.
			GreyscaleChannel channel = new GreyscaleChannel(cube, new[] { bands[0], bands[2] }, BandCombineMethod.Difference);
			channel.OutputFormats = cube.OutputConfig.OutputFormats;
			// Giving band C the index string [0,0,12] makes its read carry a [,,13] suffix, so the
			// third value, 12, appears one higher. A string with text after the bracket is
			// rejected.
			bands[2].SetPrimaryImageData(bands[2].GetPrimaryImageData().FileName, "[0,0,12]");

			string code = channel.GetCreationScriptCode("t", false);

			string output = Path.Combine(cube.BaseOutputDirectory, "A+C-Difference");
			Assert.Contains("# Create the 'A+C-Difference' greyscale channel", code);
			Assert.Contains("read(\"" + bands[0].GetPrimaryImageData().FileName + "\")", code);
			Assert.Contains("read(\"" + bands[2].GetPrimaryImageData().FileName + "\")[,,13]", code);
			Assert.Throws<ArgumentException>(() => bands[2].SetPrimaryImageData(bands[2].GetPrimaryImageData().FileName, "[0,0,1]2"));
			// Difference subtracts the second plane of the combined cube from the first.
			Assert.Contains("t = (t_cube[,,1] - t_cube[,,2])", code);
			Assert.Contains("write(t, \"" + output + ".png\", type = png, force = 1)", code);
			Assert.Contains("write(t, \"" + output + ".tif\", type = tiff, force = 1)", code);
			// One file per output format, so two files.
			Assert.Equal(2, channel.FileCountWillBeWritten);
		}

		[Fact]
		public void SetBuildsItsSharedCubesWhenItsFirstChannelIsCustomCode()
		{
			ImageCube cube = Cube("", "");
			SpectralBand[] bands = cube.GetSortedBands();
			// A custom channel over all bands is put first in the set, followed by a
			// standard-deviation channel. The shared base cube is expected to come from band A,
			// the band the custom code references.
			GreyscaleChannel custom = new GreyscaleChannel(cube, bands, BandCombineMethod.Custom);
			custom.CustomBandCombinationScriptCode = "= %BandByName:A% * 2";
			custom.UserDefinedName = "Twice A";
			GreyscaleChannelSet set = new GreyscaleChannelSet(cube);
			set.AddChannel(custom);
			set.AddChannel(new GreyscaleChannel(cube, bands, BandCombineMethod.StandardDeviation));

			string code = set.GetSetCreationScriptCode(false);

			Assert.Contains("set_base_cube = band_A", code);
			Assert.Contains("set_moment_cube = moment(set_base_cube", code);
		}

		[Fact]
		public void LumaColourImageBlendsItsLumaChannelWithTheColourFile()
		{
			ImageCube cube = Cube("", "");
			ThreeChannelImage colour = cube.ThreeChannelImages.Single();
			// Builds a luma-colour image from the three-channel image's file. Its luma source is
			// then switched to channel B with no luma file path, so both the name and the read use
			// B.
			LumaColourImage image = new LumaColourImage(cube, "A", colour.ImageName);
			image.ColourFilePath = colour.GetFilePathWithPrimaryExtension();
			image.LumaFilePath = null;
			image.LumaChannel = cube.GetGreyscaleChannel("B");

			string code = image.GetCreationScriptCode("t", false);

			Assert.Equal("FC-LC-B_Luminance-(FC-3C-A-B-C)_Colour", image.ImageName);
			Assert.Contains("tmp_luma_047 = read(\"" + cube.GetGreyscaleChannel("B").GetFilePathWithPrimaryExtension() + "\")", code);
			// The luma variable must be deleted exactly once in the script.
			Assert.Single(Regex.Matches(code, @"delete\(tmp_luma_047\)").Cast<Match>());
		}

		[Fact]
		public void ExistingOutputsLeaveOnlyTheInformationComment()
		{
			ImageCube cube = Cube("", "");
			ThreeChannelImage image = cube.ThreeChannelImages.Single();
			// Writing any file at the primary output path makes the image count as already
			// present.
			File.WriteAllText(image.GetFilePathWithPrimaryExtension(), "image");

			string code = image.GetCreationScriptCode("t", false);

			Assert.StartsWith("# Information: all file-type variations", code);
			// The code is then a single comment line, and the image is not marked for creation.
			Assert.Single(code.Trim().Split('\n'));
			Assert.False(image.WillBeCreatedByScript);
			// Passing true as the second argument brings the write back despite the existing file.
			Assert.Contains("write(t, ", image.GetCreationScriptCode("t", true));
		}

		[Fact]
		public void CustomCodeReadsItsReferencesAndUsesScriptVariables()
		{
			// Gain is a script variable with value 3. Lost references a band Z that the input
			// configuration does not have.
			ImageCube cube = Cube("<ScriptVariables><ScriptVariable><Name>Gain</Name><Value>3</Value></ScriptVariable></ScriptVariables>"
				+ "<CustomGreyscaleChannels><CustomGreyscaleChannel><ChannelName>Scaled</ChannelName><Type>CustomScriptCode</Type><CustomScriptCode>= %ChannelByName:B% * %Gain%</CustomScriptCode></CustomGreyscaleChannel>"
				+ "<CustomGreyscaleChannel><ChannelName>Lost</ChannelName><Type>CustomScriptCode</Type><CustomScriptCode>= %BandByName:Z%</CustomScriptCode></CustomGreyscaleChannel></CustomGreyscaleChannels>", "");
			GreyscaleChannel scaled = cube.GetGreyscaleChannel("Scaled");

			string code = scaled.GetCreationScriptCode("t", false);

			// The channel with the unknown band is left out of the cube instead of raising an
			// error.
			Assert.False(cube.ContainsGreyscaleChannel("Lost"));
			Assert.Equal("B", scaled.SpectralBands.Single().BandName);
			// %ChannelByName:B% becomes a read of B's output file into cbn_B, and %Gain% is
			// replaced by its value, 3.
			Assert.Contains("cbn_B = read(\"" + cube.GetGreyscaleChannel("B").GetFilePathWithPrimaryExtension() + "\")", code);
			Assert.Contains("t = cbn_B * 3", code);
		}
	}
}
