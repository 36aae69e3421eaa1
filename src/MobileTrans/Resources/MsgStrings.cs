namespace MobileTrans.Resources
{
    /// <summary>
    /// The messages of the conversion tasks.
    /// </summary>
    public static class MsgStrings
    {
        public const string MergeFilesAtLeastTwo = "At least two files are needed to merge.";
        public const string NoEnoughSpace = "There is not enough disk space for the converted file.";
        public const string PressStopConversion = "The conversion was stopped.";
    }
}
