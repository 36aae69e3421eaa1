namespace ZALRELIN.Device
{
    /// <summary>
    /// The source an IPullStreamModePut media pulls its content from: a media of another device.
    /// </summary>
    public class DeviceStreamSource
    {
        public DeviceStreamSource(IFileMedia media)
        {
            Media = media;
        }

        public IFileMedia Media { get; private set; }
    }
}
