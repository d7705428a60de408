// Stand-in for the outside DaVinci program, used because DaVinci can't be had here.
// Runs the scripts the engine writes: printf, read and write are acted on, all else is skipped.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text.RegularExpressions;

namespace DaVinciStub
{
    internal static class Program
    {
        private const string Str = @"""((?:[^""\\]|\\.)*)""";
        private static readonly Regex PrintfLine = new Regex(@"^printf\(\s*" + Str + @"\s*\)\s*;?$");
        private static readonly Regex ReadLine = new Regex(@"^\w+\s*=\s*read\(\s*" + Str + @"\s*\)");
        private static readonly Regex WriteLine = new Regex(@"^write\(\s*[^,]+,\s*" + Str + @"(.*)\)\s*;?$");
        private static readonly Regex TypeArg = new Regex(@"\btype\s*=\s*""?(\w+)");

        private static int Main(string[] args)
        {
            string scriptPath = args.Length > 0 ? args[args.Length - 1] : null;
            if (scriptPath == null || !File.Exists(scriptPath))
            {
                Console.Error.WriteLine($"error: unable to read the script file '{scriptPath}'");
                return 1;
            }
            foreach (string raw in File.ReadAllLines(scriptPath))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Match m;
                if ((m = PrintfLine.Match(line)).Success)
                {
                    Console.Out.Write(Unescape(m.Groups[1].Value));
                    Console.Out.Flush();
                }
                else if ((m = ReadLine.Match(line)).Success)
                {
                    string path = Unescape(m.Groups[1].Value);
                    if (!File.Exists(path)) Error($"error: read(): unable to read the file '{path}'");
                }
                else if ((m = WriteLine.Match(line)).Success)
                {
                    Write(Unescape(m.Groups[1].Value), m.Groups[2].Value);
                }
            }
            return 0;
        }

        // Saves a blank 1x1 image of the named type (or the path's extension) to path.
        private static void Write(string path, string rest)
        {
            Match t = TypeArg.Match(rest);
            string type = (t.Success ? t.Groups[1].Value : Path.GetExtension(path).TrimStart('.')).ToLowerInvariant();
            ImageFormat format =
                type == "tiff" || type == "tif" ? ImageFormat.Tiff :
                type == "png" ? ImageFormat.Png :
                type == "jpg" || type == "jpeg" ? ImageFormat.Jpeg : null;
            if (format == null)
            {
                Error($"error: write(): unknown type '{type}' for the file '{path}'");
                return;
            }
            try
            {
                string dir = Path.GetDirectoryName(Path.GetFullPath(path));
                if (!Directory.Exists(dir)) throw new IOException($"no directory '{dir}'");
                using (var image = new Bitmap(1, 1)) image.Save(path, format);
            }
            catch (Exception e)
            {
                Error($"error: write(): unable to write the file '{path}': {e.Message.Replace('\n', ' ')}");
            }
        }

        private static void Error(string message)
        {
            Console.Error.WriteLine(message);
            Console.Error.Flush();
        }

        private static string Unescape(string s) =>
            Regex.Replace(s, @"\\([nt\\""])", m =>
                m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value);
    }
}
