using System;
using System.IO;
using System.Linq;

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
	}
}
