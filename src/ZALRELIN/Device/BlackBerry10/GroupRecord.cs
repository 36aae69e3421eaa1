/*
 * Stores a contact group's fields and, like ContactRecord, picks a pseudo-random non-negative id
 * when it is created.
 */
using System;

namespace ZALRELIN.Device.BlackBerry10
{
    public class GroupRecord : DataRecord
    {
        public Int32 id;
        public String name;
        public String note;
        public String accountname;
        public String accounttype;

        /// <summary>
        /// Same Guid-seeded Random as ContactRecord; Next() gives 0 to Int32.MaxValue - 1.
        /// </summary>
        public GroupRecord()
        {
            var rnd = new Random(Guid.NewGuid().GetHashCode());
            id = rnd.Next();
        }
    }
}
