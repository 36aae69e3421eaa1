namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Listens for iPhones that connect and disconnect. Like IOSDeviceManager, it has no iOS device
    /// layer to listen to here.
    /// </summary>
    public static class DeviceListenerUtils
    {
        public static bool IsStarted { get; private set; }

        public static void Start()
        {
            IsStarted = true;
        }
    }
}
