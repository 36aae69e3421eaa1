/*
 * Attachment file whose thumbnail is produced at a requested size.
 */
using System.Drawing;
namespace ZALRELIN.Device
{
    public interface IAttachment : IFileMedia, IDataItem, IObjectIdKeyDataItem, IBaseMedia, IMobileItemSync
    {
        Image GetThumbnailImage(Size resolution);
    }
}
