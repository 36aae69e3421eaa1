/*
 * Applies a numeric user id to a path and reports success as a bool.
 */
namespace ZALRELIN.Device.Android
{
    public interface IUpdateDirectoryUserID
    {
        bool UpdateDirectoryUserId(int uid, string path);
    }
}
