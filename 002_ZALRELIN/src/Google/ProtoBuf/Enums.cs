using System;

namespace Google.ProtoBuf
{
    /// <summary>
    /// Specifies the data format of a serialized member.
    /// </summary>
    public enum DataFormat
    {
        /// <summary>
        /// These values sit beside the serializer's own format codes, so each name keeps its
        /// number.
        /// </summary>
        Default = 0,
        ZigZag = 1,
        TwosComplement = 2,
        FixedSize = 3,
        Group = 4
    }

    /// <summary>
    /// Specifies which fields are serialized implicitly.
    /// </summary>
    public enum ImplicitFields
    {
        None = 0,
        AllPublic = 1,
        AllFields = 2
    }

    /// <summary>
    /// Options for the serialization of a member.
    /// </summary>
    [Flags]
    public enum MemberSerializationOptions
    {
        /// <summary>
        /// Flags can be combined, for example Packed | Required gives 3; every new flag needs a
        /// power of two not yet used.
        /// </summary>
        None = 0,
        Packed = 1,
        Required = 2,
        AsReference = 4,
        DynamicType = 8,
        OverwriteList = 16
    }

    /// <summary>
    /// Specifies the length prefix style of a message.
    /// </summary>
    public enum PrefixStyle
    {
        /// <summary>
        /// Base128 is a varint length prefix, while the Fixed32 styles write a 4-byte length in
        /// little- or big-endian order.
        /// </summary>
        None = 0,
        Base128 = 1,
        Fixed32 = 2,
        Fixed32BigEndian = 3
    }

    /// <summary>
    /// Specifies the scale of a serialized time span.
    /// </summary>
    internal enum TimeSpanScale
    {
        Days = 0,
        Hours = 1,
        Minutes = 2,
        Seconds = 3,
        Milliseconds = 4,
        Ticks = 5,
        /// <summary>
        /// MinMax is 15, apart from the 0 to 5 units, so it cannot be mistaken for a unit.
        /// </summary>
        MinMax = 15
    }
}
