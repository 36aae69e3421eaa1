/*
 * Exception reported when an IQ or msg exchange ends in the timeout state.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    using System;

    public class IQTimeoutException : Exception
    {
        public IQTimeoutException() : base() {}
    } ;
}
