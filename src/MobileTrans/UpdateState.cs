/*
 * Load state of cached data, moving from None through Loading to Loaded.
 */
namespace MobileTrans
{
    public enum UpdateState
    {
        None, //默认值，但是很久都没有更新过了
        Loading,
        Loaded
    }
}
