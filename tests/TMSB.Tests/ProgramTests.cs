/*
 * Runs the command-line TMSB.exe under Mono as a child process through TestFiles.RunTmsb. Each
 * test checks the exit code, the printed text and the files left behind. The constructor writes a
 * small configuration and two scan directories with bands A, B and C. Run places the input,
 * processing and output options and both scans first, then appends each test's extra options.
 */
using System;
using System.IO;
using GarvoVo.DaVinci;
using Xunit;

namespace TMSB.Tests
{
	public class ProgramTests
	{
		readonly string _Directory = TestFiles.NewDirectory();
		readonly TMSBEngineControllerConfiguration _Config;
		readonly string _Scan1;
		readonly string _Scan2;

		public ProgramTests()
		{
			_Config = TestFiles.SmallConfiguration(_Directory, "");
			_Scan1 = TestFiles.BandDirectory(_Directory, "scan1", "A", "B", "C");
			_Scan2 = TestFiles.BandDirectory(_Directory, "scan2", "A", "B", "C");
		}

		int Run(out string output, params string[] options)
		{
			// The eight fixed arguments fill slots 0 to 7, so the extra options start at index 8.
			// With "-ol", "5" the array has 10 entries.
			string[] args = new string[options.Length + 8];
			new[] { "-i", _Config.InputConfigFilePath, "-p", _Config.ProcessingConfigFilePath, "-o", _Config.OutputConfigFilePath, _Scan1, _Scan2 }.CopyTo(args, 0);
			options.CopyTo(args, 8);
			return TestFiles.RunTmsb(out output, args);
		}

		[Fact]
		public void HelpAndBadValuesExitAsTheCodeSays()
		{
			string output;
			// With no arguments, the usage text, which lists -log, is printed and the exit code is
			// 0. --help does the same even after -x.
			Assert.Equal(0, TestFiles.RunTmsb(out output));
			Assert.Contains("-log <file>", output);
			Assert.Equal(0, TestFiles.RunTmsb(out output, "-x", "--help"));
			Assert.Contains("Usage: TMSB", output);
			// Output level 5 is out of range and exits with 1; -x without -d exits with 1 because
			// no DaVinci command is given.
			Assert.Equal(1, Run(out output, "-ol", "5"));
			Assert.Contains("The output level cannot be greater than 4.", output);
			Assert.Equal(1, Run(out output, "-x"));
			Assert.Contains("no DaVinci command", output);
		}

		[Fact]
		public void GeneratesTheScriptsOfEveryDirectory()
		{
			string output;
			// Without -x only the scripts are written, one per scan, and no PNG appears.
			Assert.Equal(0, Run(out output));

			Assert.True(File.Exists(Path.Combine(_Scan1, "Out", TMSBEngine.ScriptFileName)));
			Assert.True(File.Exists(Path.Combine(_Scan2, "Out", TMSBEngine.ScriptFileName)));
			Assert.Empty(Directory.GetFiles(Path.Combine(_Scan1, "Out"), "*.png"));
		}

		[Fact]
		public void ExecutesTheScriptsThroughDaVinciAndLeavesTheImages()
		{
			string output;
			// The run is expected to leave 4 PNGs in each scan's Out folder and 5 .dv files in
			// scan1's.
			Assert.Equal(0, Run(out output, "-x", "-d", TestFiles.StandIn, "-da", "-f", "-td", "2", "-kt"));

			Assert.Equal(4, Directory.GetFiles(Path.Combine(_Scan1, "Out"), "*.png").Length);
			Assert.Equal(4, Directory.GetFiles(Path.Combine(_Scan2, "Out"), "*.png").Length);
			Assert.Equal(5, Directory.GetFiles(Path.Combine(_Scan1, "Out"), "*.dv").Length);
			Assert.Contains("Engine 01", output);
		}

		[Fact]
		public void LogFileIsWrittenAndAppendedTo()
		{
			string output;
			string log = Path.Combine(_Directory, "run.log");
			// -nco keeps standard output empty. The second run adds -al, so the log must start
			// with the first run's text and hold two "Execution started" headers; a third run
			// without -al leaves one.
			Run(out output, "-nco", "-log", log);
			string firstRun = File.ReadAllText(log);
			Run(out output, "-nco", "-log", log, "-al");

			Assert.Equal("", output);
			Assert.Contains("Processing directory 1 of 2: '" + _Scan1 + "'", firstRun);
			Assert.StartsWith(firstRun, File.ReadAllText(log));
			Assert.Equal(2, File.ReadAllText(log).Split(new[] { "Execution started" }, StringSplitOptions.None).Length - 1);
			Run(out output, "-nco", "-log", log);
			Assert.Equal(1, File.ReadAllText(log).Split(new[] { "Execution started" }, StringSplitOptions.None).Length - 1);
		}

		[Fact]
		public void OutputLevelChoosesTheMessages()
		{
			string minimal, standard, verbose;
			// Each level adds messages: per directory at 1, per image at 2, per section at 3.
			Run(out minimal, "-x", "-d", TestFiles.StandIn, "-ol", "1");
			Run(out standard, "-x", "-d", TestFiles.StandIn, "-ol", "2", "-gn");
			Run(out verbose, "-x", "-d", TestFiles.StandIn, "-ol", "3", "-gn");

			Assert.Contains("Finished processing directory", minimal);
			Assert.DoesNotContain("Finished image", minimal);
			Assert.Contains("Finished image 4 of 4 - 'FC-3C-A-B-C'", standard);
			Assert.DoesNotContain("Beginning section", standard);
			Assert.Contains("Beginning section 'Three-Channel Images'", verbose);
		}
	}
}
