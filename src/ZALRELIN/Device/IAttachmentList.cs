/*
 * Synchronizable attachment list; Add creates an entry from title, file name, MIME type and media
 * type, and Find matches an object id.
 */
namespace ZALRELIN.Device
{
    public interface IAttachmentList : System.Collections.ICollection, IMobileListSync, System.Collections.IEnumerable, IMobileSync, IMobileReadSync, IMobileWriteSync
    {
        IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType);
        IAttachment Find(object id);
        void Clear();
        bool Remove(IAttachment value);
        void RemoveAt(int index);
        IAttachment this[int index] { get; }
    }
}
