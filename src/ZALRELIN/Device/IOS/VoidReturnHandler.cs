namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Represents a method without parameters and return value.
    /// </summary>
    public delegate void VoidReturnHandler();
}
