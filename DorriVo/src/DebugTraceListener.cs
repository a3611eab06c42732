/*
 * Trace listener whose Write and WriteLine both discard every message, so traced text goes
 * nowhere.
 */
using System.Diagnostics;

namespace NORVITRO
{
    public class DebugTraceListener : TraceListener
    {
        public override void Write(string message)
        {
        }

        public override void WriteLine(string message)
        {
        }
    }
}
