namespace ZALRELIN.Device
{
    /// <summary>
    /// A destination media that fetches its content itself from a source (a device putting a file
    /// by pulling it), instead of being written to.
    /// </summary>
    public interface IPullStreamModePut
    {
        IAsyncTask Put(DeviceStreamSource source, SyncCompletedHandler completed, object userState);
    }
}
