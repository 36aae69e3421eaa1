/*
 * Requested node state change; Restart is 3, between Disable and Start.
 */
namespace ZALRELIN.Device
{
    /// <summary>
    /// 节点状态修改
    /// </summary>
    public enum DeviceNodeStateChange
    {
        Enable = 1,
        Disable = 2,
        Start = 4,
        Stop = 5,
        Restart = 3,
    }
}
