using System;
using Telbeno.Zalsatia.Common;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Helper
{
    /// <summary>
    /// One usage record, and the timing of the operation being measured.
    /// </summary>
    public class InstrumentationHelper
    {
        private static DateTime _operationStart = DateTime.MinValue;

        private InstrumentationHelper()
        {
        }

        /// <summary>
        /// The pane or feature used.
        /// </summary>
        public string Feature { get; private set; }

        /// <summary>
        /// The control used.
        /// </summary>
        public string Control { get; private set; }

        /// <summary>
        /// The application.
        /// </summary>
        public string Application { get; private set; }

        /// <summary>
        /// First free value.
        /// </summary>
        public string Data1 { get; private set; }

        /// <summary>
        /// Second free value.
        /// </summary>
        public string Data2 { get; private set; }

        /// <summary>
        /// Third free value.
        /// </summary>
        public string Data3 { get; private set; }

        /// <summary>
        /// Fourth free value.
        /// </summary>
        public string Data4 { get; private set; }

        /// <summary>
        /// What the user did or what came of it.
        /// </summary>
        public string ActivityResult { get; private set; }

        /// <summary>
        /// Makes a usage record.
        /// </summary>
        /// <returns>The record holding the given values.</returns>
        public static InstrumentationHelper PrepareInstrumentationData(string feature, string control, string application, string data1 = null, string data2 = null, string data3 = null, string data4 = null, string activityResult = null)
        {
            return new InstrumentationHelper
            {
                Feature = feature,
                Control = control,
                Application = application,
                Data1 = data1,
                Data2 = data2,
                Data3 = data3,
                Data4 = data4,
                ActivityResult = activityResult
            };
        }

        /// <summary>
        /// Starts timing an operation and clears the engine times.
        /// </summary>
        public static void SetPerformanceParameters()
        {
            _operationStart = DateTime.Now;
            PerformanceTimer.DTProcessStart = DateTime.MinValue;
            PerformanceTimer.DTProcessEnd = DateTime.MinValue;
        }

        /// <summary>
        /// Writes the operation's total time and its engine time to the trace log.
        /// </summary>
        /// <param name="operation">The name of the operation.</param>
        public static void ShowPerformanceMessage(string operation)
        {
            double total = (DateTime.Now - _operationStart).TotalMilliseconds;
            double engine = (PerformanceTimer.DTProcessEnd - PerformanceTimer.DTProcessStart).TotalMilliseconds;
            AddInTrace.WriteInfo(string.Format("{0}: total {1:0} ms, engine {2:0} ms", operation, total, engine));
        }
    }
}
