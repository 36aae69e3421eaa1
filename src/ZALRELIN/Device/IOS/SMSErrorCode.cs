namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Why a message could not be written to an iPhone (the save task's error code).
    /// </summary>
    public enum SMSErrorCode
    {
        None = 0,
        ContactExceedMaximumLength = 1,
        ContentExceedMaximumLength = 2,
        NotEnoughSpace = 3,
    }
}
