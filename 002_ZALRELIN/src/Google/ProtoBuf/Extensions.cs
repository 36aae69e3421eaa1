using System.IO;

namespace Google.ProtoBuf
{
    /// <summary>
    /// Represents an object that can hold extension data.
    /// </summary>
    public interface IExtensible
    {
        /// <summary>
        /// Gets the extension object, optionally creating it.
        /// </summary>
        /// <param name="createIfMissing">Whether to create the object when it does not exist.</param>
        /// <returns>The extension object.</returns>
        IExtension GetExtensionObject(bool createIfMissing);
    }

    /// <summary>
    /// Represents the storage of extension data.
    /// </summary>
    public interface IExtension
    {
        /// <summary>
        /// The stream returned here must be passed back to EndAppend; the commit flag decides
        /// whether the appended data is kept.
        /// </summary>
        Stream BeginAppend();

        void EndAppend(Stream stream, bool commit);

        /// <summary>
        /// Each BeginQuery is paired with an EndQuery on the same stream.
        /// </summary>
        Stream BeginQuery();

        void EndQuery(Stream stream);

        int GetLength();
    }
}
