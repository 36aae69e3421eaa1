/*
 * Declares three origin kinds, implicitly numbered 0, 1 and 2.
 */
namespace ZALRELIN.Device.iCloudBackup.SmartPhone
{
    internal enum OriginType
    {
        SMS,

        iMessageOrIOS6,

        iMessageOrIOS60
    }
}
