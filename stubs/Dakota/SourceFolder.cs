// Stand-in for the Dakota citation engine: in place of the research service, a folder on this machine named
// by the DAKOTA_SOURCES environment variable. "<short text>.txt" holds an authority's source text, with *n
// page markers; "<short text>.signal" holds its citator signal code and report link on one line. Unset, or
// a missing folder or file, means no source and no signal.
using System;
using System.IO;

namespace Dakota.ClientFunctionality
{
    internal static class SourceFolder
    {
        /// <summary>The source text of the authority with this short text; null if there is none.</summary>
        internal static string SourceText(string shortText)
        {
            string path = PathOf(shortText, ".txt");
            return path == null ? null : File.ReadAllText(path);
        }

        /// <summary>The signal code and report link of the authority with this short text; false if there are none.</summary>
        internal static bool TryReadSignal(string shortText, out int signal, out string link)
        {
            signal = 0;
            link = null;
            string path = PathOf(shortText, ".signal");
            if (path == null) return false;
            string[] parts = File.ReadAllText(path).Trim().Split(new[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2 || !int.TryParse(parts[0], out signal)) return false;
            link = parts[1].Trim();
            return true;
        }

        private static string PathOf(string shortText, string extension)
        {
            string folder = Environment.GetEnvironmentVariable("DAKOTA_SOURCES");
            if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(shortText) || shortText.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) return null;
            string path = Path.Combine(folder, shortText + extension);
            return File.Exists(path) ? path : null;
        }
    }
}
