/*
 * Declares four version values, V10_2_0 through V10_3_1, in ascending order.
 */
namespace ZALRELIN.Device.BlackBerry10
{
    public enum VersionKind
    {
        V10_2_0,
        V10_2_1,
        V10_3_0,
        V10_3_1,
    }
}
