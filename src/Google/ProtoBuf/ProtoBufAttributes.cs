using System;
using System.ComponentModel;

namespace Google.ProtoBuf
{
	/// <summary>
	/// Event raised before an object is serialized, this can be used to
	/// do some last-minute updates on an object.  The method must not take
	/// any parameters.
	/// </summary>
	[ImmutableObject(true)]
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public sealed class ProtoBeforeSerializationAttribute : Attribute
	{
	}

	/// <summary>
	/// Event raised after an object is serialized.  The method must not take
	/// any parameters.
	/// </summary>
	[ImmutableObject(true)]
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public sealed class ProtoAfterSerializationAttribute : Attribute
	{
	}

	/// <summary>
	/// Event raised before an object is deserialized, this can be used to
	/// do some last-minute updates on an object.  The method must not take
	/// any parameters.
	/// </summary>
	[ImmutableObject(true)]
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public sealed class ProtoBeforeDeserializationAttribute : Attribute
	{
	}

	/// <summary>
	/// Event raised after an object is deserialized.  The method must not take
	/// any parameters.
	/// </summary>
	[ImmutableObject(true)]
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	public sealed class ProtoAfterDeserializationAttribute : Attribute
	{
	}
}
