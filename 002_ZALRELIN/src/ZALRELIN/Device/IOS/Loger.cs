using System.Diagnostics;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// The iOS device layer's log: a line to the trace listeners, with its level.
    /// </summary>
    public static class Loger
    {
        public static void WriteLine(string message, LogerLevel level)
        {
            Trace.WriteLine(message, level.ToString());
        }
    }
}
