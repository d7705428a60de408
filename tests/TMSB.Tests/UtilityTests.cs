using System;
using System.IO;
using GarvoVo.Utility;
using Xunit;

namespace TMSB.Tests
{
	public class UtilityTests
	{
		[Fact]
		public void StringToIntParsesGoodValuesAndRejectsBadOnes()
		{
			Assert.Equal(42, FormatConverter.StringToInt("42"));
			Assert.Throws<FormatException>(() => FormatConverter.StringToInt("four"));
		}

		[Fact]
		public void RecursiveListingKeepsOnlyDirectoriesWithFiles()
		{
			string root = TestFiles.NewDirectory();
			Directory.CreateDirectory(Path.Combine(root, "empty", "deep"));
			File.WriteAllText(Path.Combine(root, "empty", "deep", "a.tif"), "x");
			Directory.CreateDirectory(Path.Combine(root, "full"));
			File.WriteAllText(Path.Combine(root, "full", "b.tif"), "x");

			string[] errors;
			string[] found = new DirectoryLister().GetRecursiveDirectoryList(root, out errors);

			Assert.Empty(errors);
			Assert.Equal(new[] { Path.Combine(root, "empty", "deep"), Path.Combine(root, "full") }, Array.ConvertAll(found, d => d.TrimEnd('/')).OrderBy());
		}

		[Fact]
		public void TimeRemainingScalesTheAverageByTheRemainingCount()
		{
			TimeTracker tracker = new TimeTracker();
			tracker.TotalElementCount = 10;
			tracker.CurrentElementNumber = 4;
			tracker.AddElapsedTime(TimeSpan.FromSeconds(10));
			tracker.AddElapsedTime(TimeSpan.FromSeconds(30));

			TimeRemainingInformation info = tracker.GetTimeRemainingInformation();

			Assert.Equal(132, info.EstimatedTimeRemainingAverage.TotalSeconds);
			Assert.Equal("Between 2 Minutes, 12 Seconds and 3 Minutes, 18 Seconds", info.EstimatedTimeRemainingLongString);
			Assert.Equal("20 Seconds", info.MedianTimePerElementLongString);
		}
	}
}
