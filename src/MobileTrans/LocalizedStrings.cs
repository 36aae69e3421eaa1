namespace MobileTrans
{
    /// <summary>
    /// The transfer window's texts the transfer items set themselves.
    /// </summary>
    public static class LocalizedStrings
    {
        public const string Title_Videos = "Videos";
        public const string Message_FailedItemEmpty = "The file is empty.";
    }
}
