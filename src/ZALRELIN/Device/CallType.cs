/*
 * Direction and outcome of a logged call, 0 to 5. Most values have several names, such as In,
 * Incoming and incoming for 3.
 */
namespace ZALRELIN.Device
{
    public enum CallType
    {
        In = InAccept,
        Out = OutAccept,
        NoAnswered = InMissed,
        UnClaimed = OutMissed,
        Other = Unknown,
        Unknown = 0,
        OutAccept = 1,
        Outgoing = OutAccept,
        OutMissed = 2,
        Rejected = OutMissed,
        InAccept = 3,
        Incoming = InAccept,
        InMissed = 4,
        Missed = InMissed,
        Unsaved = 5,
        incoming = InAccept,
        missed = InMissed,
        outgoing = OutAccept,
        unknown = Unknown
    }
}
