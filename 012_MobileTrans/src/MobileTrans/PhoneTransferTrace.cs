using ZALRELIN.Configuration;

namespace MobileTrans
{
    #region PhoneTransferTrace
    public static class PhoneTransferTrace
    {
        /// <summary>
        /// Writes nothing even when the logger flag is on; callers only pay for building the
        /// message string.
        /// </summary>
        public static void Log(string message)
        {
            if (ZalrelinConfig.AppConfig.Logger.PhoneTransferLog)
            {

            }
        }
    }
    #endregion
}
