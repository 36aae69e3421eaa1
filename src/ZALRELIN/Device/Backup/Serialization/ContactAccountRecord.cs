/*
 * Serialized contact account holding a name, type, kind and a CanAdd flag.
 */
using System;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Backup.Serialization
{
    internal class ContactAccountRecord : DataRecord
    {
        public string Name;
        public string Type;
        
        public AccountKind Kind;
        public bool CanAdd;
    }
}
