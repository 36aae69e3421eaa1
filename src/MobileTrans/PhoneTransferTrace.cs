using ZALRELIN.Configuration;

namespace MobileTrans
{
    #region PhoneTransferTrace
    public static class PhoneTransferTrace
    {
        /// <summary>
        /// Writes the message to the trace log (AppDelegate.InitializeTracer) when the logger flag is on.
        /// </summary>
        public static void Log(string message)
        {
            if (ZalrelinConfig.AppConfig.Logger.PhoneTransferLog)
            {
                System.Diagnostics.Trace.WriteLine(message);
            }
        }
    }
    #endregion
}
