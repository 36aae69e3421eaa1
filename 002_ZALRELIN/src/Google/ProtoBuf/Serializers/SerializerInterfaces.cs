using Google.ProtoBuf.Meta;

namespace Google.ProtoBuf.Serializers
{
    /// <summary>
    /// Represents a serializer of a type that supports callbacks.
    /// </summary>
    internal interface IProtoTypeSerializer : IProtoSerializer
    {
        /// <summary>
        /// Lets a caller ask before calling Callback, so types without callbacks skip the call.
        /// </summary>
        bool HasCallbacks(TypeModel.CallbackType callbackType);

        void Callback(object value, TypeModel.CallbackType callbackType, SerializationContext context);
    }

    /// <summary>
    /// Represents an object that provides a serializer.
    /// </summary>
    internal interface ISerializerProxy
    {
        /// <summary>
        /// Gives the serializer that this object stands for.
        /// </summary>
        IProtoSerializer Serializer { get; }
    }
}
