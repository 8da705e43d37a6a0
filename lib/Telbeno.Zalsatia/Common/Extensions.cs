using System;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// Extension methods the panes use.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Whether a string contains another under the given comparison.
        /// </summary>
        /// <param name="source">The string searched.</param>
        /// <param name="value">The string sought.</param>
        /// <param name="comparisonType">How the two are compared.</param>
        /// <returns>True if value occurs in source.</returns>
        public static bool Contains(this string source, string value, StringComparison comparisonType)
        {
            return source.IndexOf(value, comparisonType) >= 0;
        }
    }
}
