namespace MobileTrans
{
    /// <summary>
    /// The program's settings file. ZalrelinConfig writes each setting as it is set, so when the
    /// program quits there is nothing left to save.
    /// </summary>
    public static class IniConfig
    {
        public static void saveConfigFile()
        {
        }
    }
}
