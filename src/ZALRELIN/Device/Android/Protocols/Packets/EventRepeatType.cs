/*
 * Repeat intervals numbered from once (0) to everyYear (7) in declaration order, with no XmlEnum
 * text.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum EventRepeatType
    {
        once = 0,
        everyDay = 1,
        everyWorkingDay = 2,
        everyWeek = 3,
        every2Week = 4,
        everyMonthWeek = 5,
        everyMonth = 6,
        everyYear = 7
    }
}
