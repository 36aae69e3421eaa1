/*
 * Handle for one task step; a using block can end it.
 */
namespace ZALRELIN.Device
{
    public interface IAsyncTaskStep : System.IDisposable
    {
        /// <summary>
        /// 步骤完成，该方法与Dispose实际上做同样的操作
        /// </summary>
        void Complete();
    }
}
