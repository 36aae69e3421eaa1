/*
 * Holds one attachment in public fields: an id of any type, an integer smsDBItemId, an
 * AttachmentDBItemType and four strings.
 */
namespace Syromex.IOSDatabase.Photos
{
    public class AttachmentDBItem
    {
        #region Public Field Members

        public object id;
        public int smsDBItemId;
        public AttachmentDBItemType type;
        public string filename;
        public string location;
        public string mimeType;
        public string value;

        #endregion
    }
}
