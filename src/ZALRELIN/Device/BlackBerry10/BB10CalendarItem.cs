/*
 * Plain record for one calendar as CalendarDB exposes it. It holds the calendar id, the id of the
 * owning account, and the title and account labels, which CalendarDB sets to fixed text.
 */
using System.Reflection;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry10
{
    public class BB10CalendarItem : DataRecord
    {
        [Obfuscation(Exclude = true, Feature = "rename")]
        public int Id;

        [Obfuscation(Exclude = true, Feature = "rename")]
        public string Title;

        [Obfuscation(Exclude = true, Feature = "rename")]
        public int AccountId;

        [Obfuscation(Exclude = true, Feature = "rename")]
        public string AccountName;

        [Obfuscation(Exclude = true, Feature = "rename")]
        public string AccountType;

        public override string ToString()
        {
            return string.Format("Id: {0}, AccountId: {1}, Title: {2}", Id, AccountId, Title);
        }
    }

}
