/*
 * Handle for a sent message packet that joins the task and async interfaces; Response exposes the
 * reply's event arguments.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System;
    using ZALRELIN.Device.Android.Protocols.Packets;

    public interface IMsgAsyncResult : IAsyncTask2, IAsyncTask, IAsyncResult, IAsyncTaskEvents, ISyncTaskEvents, IDisposable
    {
        MsgResponseEventArgs Response { get; }
    }
}
