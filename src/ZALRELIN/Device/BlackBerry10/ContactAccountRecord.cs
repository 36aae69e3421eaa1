/*
 * Holds the fields describing a contact account: name, type, kind and whether contacts can be
 * added.
 */
using System;

namespace ZALRELIN.Device.BlackBerry10
{
    internal class ContactAccountRecord : DataRecord
    {
        public String name;
        public String type;
        public AccountKind kind;
        public Boolean canAdd;
    }
}
