using System;

namespace ZALRELIN
{
    /// <summary>
    /// Marks the field that identifies a record. SimpleXmlSerializer's diff writer writes it even
    /// where it is unchanged, so the phone knows which record the changed fields belong to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class XmlKeyAttribute : Attribute
    {
    }
}
