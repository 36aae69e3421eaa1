/*
 * Two list layers with linear lookups: one finds an item by its object id, and the next adds a
 * search by file path.
 */
using System;

namespace ZALRELIN.Device.Backup
{
    class ObjectKeyDataItemList<T, TI> : DataItemList<T, TI> where T : class, TI, IDataItem where TI : class, IObjectIdKeyDataItem
    {
        public ObjectKeyDataItemList()
        {
        }

        public TI Find(object id)
        {
            foreach (TI item in this)
            {
                // object.Equals compares boxed values by type and value, so a stored long 5
                // matches a long 5 but not an int 5.
                if (object.Equals(item.Id, id))
                {
                    return item;
                }
            }
            return null;
        }

    }

    class ObjectKeyMediaList<T, TI> : ObjectKeyDataItemList<T, TI> where T : class, TI, IDataItem where TI : class, IFileMedia, IObjectIdKeyDataItem
    {
        public ObjectKeyMediaList()
        {
        }

        public TI Find(string path)
        {
            foreach (TI item in this)
            {
                // The match is case-insensitive under the current culture; the first match wins,
                // and null is returned otherwise.
                if (string.Equals(item.Path, path, StringComparison.CurrentCultureIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }
    }

}
