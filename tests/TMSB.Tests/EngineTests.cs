/*
 * Runs the engine controller on small scan directories and checks four things: the generated
 * script, the images and events of an executed run, the handling of a band file that disappears,
 * and which directories a controller takes on. Each test builds its configuration with
 * TestFiles.SmallConfiguration and creates the listed band files through TestFiles.BandDirectory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarvoVo.DaVinci;
using Xunit;

namespace TMSB.Tests
{
	public class EngineTests
	{
		readonly string _Directory = TestFiles.NewDirectory();

		[Fact]
		public void GeneratedScriptHasItsSectionsAndImageMarkers()
		{
			TMSBEngineControllerConfiguration config = TestFiles.SmallConfiguration(_Directory, "");
			string scan = TestFiles.BandDirectory(_Directory, "scan", "A", "B", "C");
			config.InputDirectories = new[] { scan };
			TMSBEngineController controller = new TMSBEngineController(config);
			int generatedImages = 0;
			// The handler keeps the last image total reported.
			controller.CubeScriptGeneratedHandler += (s, c) => generatedImages = c.TotalImageCount;

			controller.ExecuteProcessing();

			string script = File.ReadAllText(Path.Combine(scan, "Out", TMSBEngine.ScriptFileName));
			Assert.Equal(4, generatedImages);
			// The greyscale section opens with image 1, and the three-channel image FC-3C-A-B-C is
			// number 4 of the 4 counted.
			Assert.Contains("# Section 'Greyscale Channels'" + Environment.NewLine + "# Begin image number 1 'A'", script);
			Assert.Contains("# Section 'Three-Channel Images'" + Environment.NewLine + "# Begin image number 4 'FC-3C-A-B-C'", script);
			Assert.Contains("# End image number 4 'FC-3C-A-B-C'", script);
			Assert.EndsWith("printf(\"Execution Complete\\n\")" + Environment.NewLine, script);
			// The script is not set to execute here, so no image is written.
			Assert.Empty(Directory.GetFiles(Path.Combine(scan, "Out"), "*.png"));
		}

		[Fact]
		public void ExecutedScriptWritesTheImagesThatTheFinishedEventsCount()
		{
			TMSBEngineControllerConfiguration config = TestFiles.SmallConfiguration(_Directory,
				"<CombinedBandChannels><CombinedChannel><BandCombineMethod>Minimum</BandCombineMethod></CombinedChannel><CombinedChannel><BandCombineMethod>Maximum</BandCombineMethod></CombinedChannel></CombinedBandChannels>");
			string scan = TestFiles.BandDirectory(_Directory, "scan", "A", "B", "C");
			config.InputDirectories = new[] { scan };
			config.ExecuteScripts = true;
			config.GlobalThreadCount = 3;
			TMSBEngineController controller = new TMSBEngineController(config);
			List<ImageFinishedEventArgs> finished = new List<ImageFinishedEventArgs>();
			controller.EngineImageFinishedHandler += (s, a) => finished.Add(a);

			controller.ExecuteProcessing();

			string[] images = Directory.GetFiles(Path.Combine(scan, "Out"), "*.png");
			Assert.Equal(12, images.Length);
			// The images on disk, the counts reported by the finished events, and the paths those
			// events report must all agree, in any order.
			Assert.Equal(12, finished.Sum(a => a.ImageCount));
			Assert.Equal(images.OrderBy(), finished.SelectMany(a => a.OutputImages).ToArray().OrderBy());
			// Exactly one script file is left in the output directory.
			Assert.Equal(new[] { "TMSB-Script.dv" }, Directory.GetFiles(Path.Combine(scan, "Out"), "*.dv").Select(Path.GetFileName));
		}

		[Fact]
		public void MissingBandFileGivesAScriptErrorAndHaltsTheDirectory()
		{
			TMSBEngineControllerConfiguration config = TestFiles.SmallConfiguration(_Directory, "");
			string scan = TestFiles.BandDirectory(_Directory, "scan", "A", "B", "C");
			config.InputDirectories = new[] { scan };
			// A first run writes the script while A.tif still exists; the second run uses that
			// script because GenerateScripts is Never.
			new TMSBEngineController(config).ExecuteProcessing();
			File.Delete(Path.Combine(scan, "A.tif"));
			config.GenerateScripts = ScriptGenerationMode.Never;
			config.ExecuteScripts = true;
			// With A.tif gone, only B and C remain, so the minimum is lowered to 2 to keep the
			// directory in the run.
			config.MinimumSourceBandsInInputDirectory = 2;
			TMSBEngineController controller = new TMSBEngineController(config);
			List<ScriptExecutionErrorArgs> errors = new List<ScriptExecutionErrorArgs>();
			List<string> aborted = new List<string>();
			controller.ScriptExecutionErrorHandler += (s, e) => errors.Add(e);
			controller.ScriptExecutionAbortedHandler += (s, e) => aborted.Add(e.Message);

			controller.ExecuteProcessing();

			// The read of the missing file is reported as an error naming A.tif, the directory is
			// aborted once, and the three-channel image is never written.
			Assert.Contains(errors.SelectMany(e => e.ErrorMessages), m => m.Contains("A.tif"));
			Assert.Single(aborted);
			Assert.False(File.Exists(Path.Combine(scan, "Out", "FC-3C-A-B-C.png")));
		}

		[Fact]
		public void DirectoriesWithTooFewBandFilesAreLeftOut()
		{
			TMSBEngineControllerConfiguration config = TestFiles.SmallConfiguration(_Directory, "");
			string full = TestFiles.BandDirectory(_Directory, "full", "A", "B", "C");
			TestFiles.BandDirectory(full, "nested", "A", "B", "C");
			string partial = TestFiles.BandDirectory(_Directory, "partial", "A", "B");
			config.InputDirectories = new[] { full, partial };
			config.ScanInputDirectoriesRecursively = true;

			// Recursive scanning adds the nested copy inside full, while partial, with only two
			// band files, is left out under the small configuration's minimum.
			Assert.Equal(new[] { full, Path.Combine(full, "nested") }, new TMSBEngineController(config).BaseDirectories);
			config.MinimumSourceBandsInInputDirectory = 2;
			config.ScanInputDirectoriesRecursively = false;
			// With a minimum of 2 and no recursion, partial is kept and nested is not, and the
			// order follows InputDirectories.
			Assert.Equal(new[] { full, partial }, new TMSBEngineController(config).BaseDirectories);
		}
	}
}
