namespace ZALRELIN.Device
{
    /// <summary>  
    /// 表示可被另外一个区域赋值的接口
    /// </summary>
    /// <typeparam name="T">可被该数据区域赋值的类型</typeparam>
    public interface IAssignable<T>
    {
        /// <summary>
        /// 赋值
        /// </summary>
        /// <param name="source">赋值来源</param>
        void Assign(T source);
    }
}
