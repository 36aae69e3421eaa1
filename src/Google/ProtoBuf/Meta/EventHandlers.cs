using ProtoBuf.Meta;
namespace Google.ProtoBuf.Meta
{
    /// <summary>
    /// Handles a contended lock of the model.
    /// </summary>
    public delegate void LockContentedEventHandler(object sender, LockContentedEventArgs args);

    /// <summary>
    /// Handles the formatting of a type name.
    /// </summary>
    public delegate void TypeFormatEventHandler(object sender, TypeFormatEventArgs args);
}
