/*
 * Thumbnail media kinds none, image, audio and video, numbered 0 to 3.
 */
namespace ZALRELIN.Device.Android.Protocols.Packets
{
    public enum ThumbnailType
    {
        none = 0,
        image = 1,
        audio = 2,
        video = 3
    }
}
