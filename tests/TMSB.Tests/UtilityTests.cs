/*
 * Unit tests for the GarvoVo.Utility helpers: number parsing, recursive directory listing, a
 * bounded value tracker with a median, child-process lookup, a property-based comparer and
 * remaining-time estimates. Each test builds its own inputs. The process test starts a real sleep
 * process and kills it in finally, so the child does not outlive the test.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
			// Only directories that hold files are expected: "empty" itself holds nothing, and
			// only empty/deep does. Trailing slashes are trimmed and the names sorted before
			// comparing.
			string root = TestFiles.NewDirectory();
			Directory.CreateDirectory(Path.Combine(root, "empty", "deep"));
			File.WriteAllText(Path.Combine(root, "empty", "deep", "a.tif"), "x");
			Directory.CreateDirectory(Path.Combine(root, "full"));
			File.WriteAllText(Path.Combine(root, "full", "b.tif"), "x");

			string[] errors;
			string[] found = new DirectoryLister().GetRecursiveDirectoryList(root, out errors);

			Assert.Empty(errors);
			Assert.Equal(new[] { Path.Combine(root, "empty", "deep"), Path.Combine(root, "full") }, Array.ConvertAll(found, d => d.TrimEnd('/')).OrderBy());

			// A missing base directory is reported, and the next one is still scanned.
			found = new DirectoryLister().GetRecursiveDirectoryList(new[] { Path.Combine(root, "gone"), Path.Combine(root, "full") }, out errors);
			// One error is reported for "gone", and "full" is still listed.
			Assert.Single(errors);
			Assert.Equal(new[] { Path.Combine(root, "full") }, found);
		}

		[Fact]
		public void ValueTrackerKeepsTheNewestValuesAndAnExactMedian()
		{
			NumericValueTracker tracker = new NumericValueTracker();
			// Adding 1 to 129 keeps only the newest 64 values, 66 to 129, while CurrentValue is
			// the last value added.
			for (int i = 1; i <= 129; i++)
			{
				tracker.AddValue(i);
			}

			Assert.Equal(129, tracker.CurrentValue);
			Assert.Equal(Enumerable.Range(66, 64).Select(i => (double)i), tracker.Values);
			// The median sorts its input: three values give the middle one, 0.5, and two give the
			// mean of 0.25 and 0.75, also 0.5.
			Assert.Equal(0.5, tracker.GetMedianValue(new[] { 0.75, 0.25, 0.5 }));
			Assert.Equal(0.5, tracker.GetMedianValue(new[] { 0.25, 0.75 }));
		}

		[Fact]
		public void ProcessLocatorFindsTheChildrenOfAProcess()
		{
			int self = Process.GetCurrentProcess().Id;
			using (Process child = Process.Start(new ProcessStartInfo("sleep", "30") { UseShellExecute = false }))
			{
				try
				{
					// The sleep process is a direct child of the test process. GetProcessTree
					// lists the root process first and includes the child.
					Assert.Contains(child.Id, ProcessLocator.GetProcesses(self, ExecutionPlatform.UnixLike).Select(p => p.Id));
					Process[] tree = ProcessLocator.GetProcessTree(self);
					Assert.Equal(self, tree[0].Id);
					Assert.Contains(child.Id, tree.Select(p => p.Id));
				}
				finally
				{
					child.Kill();
				}
			}
		}

		/// <summary>
		/// Gives the comparer two properties to read through TypeDescriptor: a numeric Size and an
		/// object-typed Tag that may hold null.
		/// </summary>
		class Row
		{
			public double Size { get; set; }
			public object Tag { get; set; }
		}

		[Fact]
		public void ComparerOrdersNumbersByValueAndNullsFirst()
		{
			Row[] rows = { new Row { Size = 10, Tag = 2.5 }, new Row { Size = 9, Tag = null } };
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(Row));

			Array.Sort(rows, new GenericObjectComparer(properties["Size"], ListSortDirection.Ascending));
			// Sizes sort by numeric value ascending. Sorted by Tag descending, null comes last, so
			// null sorts first in ascending order.
			Assert.Equal(new[] { 9.0, 10.0 }, rows.Select(r => r.Size));

			Array.Sort(rows, new GenericObjectComparer(properties["Tag"], ListSortDirection.Descending));
			Assert.Equal(new object[] { 2.5, null }, rows.Select(r => r.Tag));
		}

		[Fact]
		public void TimeRemainingScalesTheAverageByTheRemainingCount()
		{
			TimeTracker tracker = new TimeTracker();
			tracker.TotalElementCount = 10;
			tracker.CurrentElementNumber = 4;
			// Elapsed times of 10 s and 30 s give a median of 20 s. With element 4 of 10 current,
			// the average estimate is expected to be 132 s, which is also the lower bound of the
			// range.
			tracker.AddElapsedTime(TimeSpan.FromSeconds(10));
			tracker.AddElapsedTime(TimeSpan.FromSeconds(30));

			TimeRemainingInformation info = tracker.GetTimeRemainingInformation();

			Assert.Equal(132, info.EstimatedTimeRemainingAverage.TotalSeconds);
			Assert.Equal("Between 2 Minutes, 12 Seconds and 3 Minutes, 18 Seconds", info.EstimatedTimeRemainingLongString);
			Assert.Equal("20 Seconds", info.MedianTimePerElementLongString);

			// Before any time is recorded, many elements give the placeholder estimate, not an overflow.
			TimeTracker fresh = new TimeTracker();
			fresh.TotalElementCount = 40000;
			Assert.Equal(TimeSpan.FromSeconds(TimeTracker.DefaultTimeSpanSeconds), fresh.GetEstimatedRemainingTimeAverage());
		}
	}
}
