namespace MobileTrans
{
    /// <summary>
    /// What a transfer copies: each kind of content the user ticked that the destination takes,
    /// and whether the destination is cleared of those kinds first.
    /// </summary>
    public class TransferParam
    {
        public bool ContactNeedTransfer;
        public bool CalendarNeedTransfer;
        public bool CallLogNeedTransfer;
        public bool SMSNeedTransfer;
        public bool AppNeedTransfer;
        public bool PhotoNeedTransfer;
        public bool MusicNeedTransfer;
        public bool VideoNeedTransfer;
        public bool CleanBeforeTransfer;
    }
}
