/*
 * Per-item detail states, from Normal through Converting and Uploading to Failed, Cancelled or
 * Finish.
 */
using ZALRELIN.Device;

namespace MobileTrans
{
    public enum DetialStepStates
    {
        Normal = 0,
        Loading,
        Start,
        Converting,
        Uploading,
        Failed,
        Cancelled,
        Finish							
    }
}
