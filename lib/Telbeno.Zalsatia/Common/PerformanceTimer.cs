using System;

namespace Telbeno.Zalsatia.Common
{
    /// <summary>
    /// When the last engine call started and ended, for the performance note.
    /// </summary>
    public static class PerformanceTimer
    {
        /// <summary>
        /// When the engine call started.
        /// </summary>
        public static DateTime DTProcessStart { get; set; } = DateTime.MinValue;

        /// <summary>
        /// When the engine call ended.
        /// </summary>
        public static DateTime DTProcessEnd { get; set; } = DateTime.MinValue;
    }
}
