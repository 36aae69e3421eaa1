namespace ZALRELIN.Device
{
    /// <summary>
    /// 手机应用程序管理器接口
    /// </summary>
    public interface IAppManager : IMobilePrepareSaveSync, IMediaCapacitability
    {
        /// <summary>
        /// 获取应用列表
        /// </summary>
        IAppItemList Applications { get; }

        /// <summary>
        /// 是否允许未知来源的应用
        /// </summary>
        bool IsAllowUnMarketInstall { get; }
    }
}
