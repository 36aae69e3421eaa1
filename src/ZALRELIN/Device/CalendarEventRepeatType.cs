/*
 * Recurrence rule of a calendar event, with values 0 to 7 plus ctCustom at 8. Most values carry
 * several names, such as None, Never, Null and ctNever for 0, so ToString may return any one of
 * them.
 */
namespace ZALRELIN.Device
{
    public enum CalendarEventRepeatType
    {
        None = 0,
        Never = 0,
        EveryDay = 1,
        EveryWorkingDay = 2,
        EveryWeek = 3,
        EveryTwoWeeks = 4,
        EveryMonthWeeks = 5,
        EveryMonth = 6,
        EveryYear = 7,
        Null = None,
        Daily = EveryDay,
        WeekDays = EveryWorkingDay,
        Weekly = EveryWeek,
        Fortnightly = EveryTwoWeeks,
        Monthly = EveryMonth,
        Yearly = EveryYear,
        ctNever = Never,
        ctDaily = EveryDay,
        ctWeekly = EveryWeek,
        ctBiWeekly = EveryTwoWeeks,
        ctMonthly = EveryMonth,
        ctYearly = EveryYear,
        /// <summary>
        /// A rule none of the others describes.
        /// </summary>
        ctCustom = 8,
    }
}
