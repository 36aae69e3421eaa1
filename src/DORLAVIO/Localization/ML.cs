namespace DORLAVIO.Localization
{
    /// <summary>
    /// The program's translated texts. It ships no translations, so every text is its fallback.
    /// </summary>
    public static class ML
    {
        public static string GetText(string key, string fallback)
        {
            return fallback;
        }
    }
}
