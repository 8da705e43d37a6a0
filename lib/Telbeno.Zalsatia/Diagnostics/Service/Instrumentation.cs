using System.Linq;
using Telbeno.Zalsatia.Helper;
using Telbeno.Zalsatia.Logger;

namespace Telbeno.Zalsatia.Diagnostics.Service
{
    /// <summary>
    /// Usage records of the panes. They are written to the trace log; nothing is sent.
    /// </summary>
    public class Instrumentation
    {
        private static Instrumentation _current;

        private Instrumentation()
        {
        }

        /// <summary>
        /// The one instance.
        /// </summary>
        public static Instrumentation Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new Instrumentation();
                }

                return _current;
            }
        }

        /// <summary>
        /// Writes one usage record: its eight values joined by '|', a null value written as empty.
        /// </summary>
        /// <param name="data">The record; null writes nothing.</param>
        public void InstrumentLog(InstrumentationHelper data)
        {
            if (data == null)
            {
                return;
            }

            string[] values = { data.Feature, data.Control, data.Application, data.Data1, data.Data2, data.Data3, data.Data4, data.ActivityResult };
            AddInTrace.WriteInfo("Instrumentation: " + string.Join("|", values.Select(v => v ?? string.Empty)));
        }
    }
}
