namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Finds the iPhones plugged in. The iOS device layer (reaching iPhones through iTunes'
    /// libraries) is not in the project, so it finds none: started, it watches nothing.
    /// </summary>
    public class IOSDeviceManager
    {
        static readonly IOSDeviceManager manager = new IOSDeviceManager();

        public static IOSDeviceManager GetManager()
        {
            return manager;
        }

        public bool IsStarted { get; private set; }

        public void Start()
        {
            IsStarted = true;
        }
    }
}
