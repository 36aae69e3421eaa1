/*
 * Stream open modes; WriteOnly aliases Create, and both are 3.
 */
namespace ZALRELIN.Device
{
    public enum FileStreamAccess : int
    {
        None = 0,
        Read = 1,
        ReadWrite = 2,
        Create = 3,
        WriteOnly = Create,
    }
}
