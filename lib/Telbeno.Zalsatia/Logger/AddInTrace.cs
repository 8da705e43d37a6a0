using System;
using System.Diagnostics;

namespace Telbeno.Zalsatia.Logger
{
    /// <summary>
    /// Writes the add-in's errors and progress notes to the trace log.
    /// </summary>
    public static class AddInTrace
    {
        /// <summary>
        /// Writes an exception under the "Error" category. A null exception is ignored, and this
        /// method never throws into the catch block that calls it.
        /// </summary>
        /// <param name="exception">The exception caught.</param>
        public static void WriteException(Exception exception)
        {
            if (exception == null)
            {
                return;
            }

            try
            {
                Trace.WriteLine(exception.ToString(), "Error");
            }
            catch
            {
                // A failing trace listener must not turn a handled error into an unhandled one.
            }
        }

        /// <summary>
        /// Writes an information message.
        /// </summary>
        /// <param name="message">The message.</param>
        public static void WriteInfo(string message)
        {
            WriteInfo(message, TraceLevel.Info);
        }

        /// <summary>
        /// Writes a message under the name of the given level. Nothing is filtered by level.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="level">The level, written as the category.</param>
        public static void WriteInfo(string message, TraceLevel level)
        {
            Trace.WriteLine(message, level.ToString());
        }
    }
}
