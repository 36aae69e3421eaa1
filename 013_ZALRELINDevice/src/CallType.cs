namespace ZALRELIN.Device
{
    /// <summary>
    /// Unknown is 0, so a call item with no type set reads as Unknown.
    /// </summary>
    public enum CallType
    {
        In = InAccept,
        Out = OutAccept,
        NoAnswered = InMissed,
        UnClaimed = OutMissed,
        Other = Unknown,
        Unknown = 0,
        OutAccept = 1,
        OutMissed = 2,
        InAccept = 3,
        InMissed = 4,
        Unsaved = 5,
        incoming = InAccept,
        missed = InMissed,
        outgoing = OutAccept,
        unknown = Unknown
    }
}
