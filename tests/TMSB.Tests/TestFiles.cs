using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using GarvoVo.DaVinci;

namespace TMSB.Tests
{
	static class TestFiles
	{
		public static string NewDirectory()
		{
			string path = Path.Combine(Path.GetTempPath(), "tmsb-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}

		public static string[] OrderBy(this string[] values)
		{
			return values.OrderBy(v => v, StringComparer.Ordinal).ToArray();
		}

		/// <summary>
		/// Writes a configuration file of the given type with the common details and body.
		/// </summary>
		public static string Config(string directory, string type, string body)
		{
			string path = Path.Combine(directory, type + ".xml");
			File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?><TMSBConfiguration><Type>" + type
				+ "</Type><Name>Test " + type + "</Name><Description>For tests</Description><Author>Tests</Author>"
				+ "<Created>2010-01-02T03:04:05Z</Created>" + body + "</TMSBConfiguration>");
			return path;
		}

		/// <summary>
		/// Three bands A, B and C in A.tif, B.tif and C.tif; PNG output into the subdirectory Out.
		/// </summary>
		public static TMSBEngineControllerConfiguration SmallConfiguration(string directory, string processingBody)
		{
			TMSBEngineControllerConfiguration config = new TMSBEngineControllerConfiguration();
			config.InputConfigFilePath = Config(directory, "Input", "<SpectralBands>" + Band(1, "A") + Band(2, "B") + Band(3, "C") + "</SpectralBands>");
			config.ProcessingConfigFilePath = Config(directory, "Processing", processingBody);
			config.OutputConfigFilePath = Config(directory, "Output", "<OutputFormats><OutputFormat>PNG</OutputFormat></OutputFormats><OutputDirectoryName>Out</OutputDirectoryName>");
			config.DaVinciCommand = StandIn;
			return config;
		}

		static string Band(int number, string name)
		{
			return "<SpectralBand><Number>" + number + "</Number><Name>" + name + "</Name><PrimaryFile>" + name + ".tif</PrimaryFile></SpectralBand>";
		}

		/// <summary>
		/// A directory under parent that holds a file for each named band.
		/// </summary>
		public static string BandDirectory(string parent, string name, params string[] bands)
		{
			string path = Path.Combine(parent, name);
			Directory.CreateDirectory(path);
			foreach (string band in bands)
			{
				File.WriteAllText(Path.Combine(path, band + ".tif"), "band");
			}
			return path;
		}

		/// <summary>
		/// The launcher of the DaVinci stand-in, found from the test assembly up to the repository.
		/// </summary>
		public static string StandIn
		{
			get
			{
				DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
				while (!File.Exists(Path.Combine(directory.FullName, "stubs", "davinci", "davinci")))
				{
					directory = directory.Parent;
				}
				return Path.Combine(directory.FullName, "stubs", "davinci", "davinci");
			}
		}

		/// <summary>
		/// Runs TMSB.exe under Mono and returns its exit code and everything it printed.
		/// </summary>
		public static int RunTmsb(out string output, params string[] args)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TMSB.exe") + "\" "
				+ string.Join(" ", args.Select(a => "\"" + a + "\"")));
			startInfo.UseShellExecute = false;
			startInfo.RedirectStandardOutput = true;
			using (Process process = Process.Start(startInfo))
			{
				output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return process.ExitCode;
			}
		}
	}
}
