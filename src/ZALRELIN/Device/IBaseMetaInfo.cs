namespace ZALRELIN.Device
{
    /// <summary>
    /// 基础Meta信息
    /// </summary>
    public interface IBaseMetaInfo
    {
        /// <summary> 艺术家 </summary>
        string Artist { get; set; }
        /// <summary> 专辑 </summary>
        string Album { get; set; }
        /// <summary> 类型 </summary>
        string Genre { get; set; }
        /// <summary> 年份 </summary>
        int Year { get; set; }
    }
}
