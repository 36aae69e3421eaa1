using System;

namespace Google.ProtoBuf {
    /// <summary>
    /// Indicates that a member should be excluded from serialization; this
    /// is only necessary to apply to members (properties or fields) that would
    /// otherwise be serialized by default. This can be used to hide inherited
    /// members.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ProtoIgnoreAttribute : Attribute {
    }
}
