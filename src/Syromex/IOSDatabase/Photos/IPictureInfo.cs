/*
 * A contact picture with settable full-size data, crop offsets and width, plus read-only thumbnail
 * bytes.
 */
namespace Syromex.IOSDatabase.Photos
{
	/// <summary>
	/// 图片信息
	/// </summary>
	public interface IPictureInfo
	{
		int ConatctId { get; }
		byte[] FullSizePictureData { get; set; }
		int CropX { get; set; }
		int CropY { get; set; }
		int CropWidth { get; set; }
		byte[] ThumbnailImageData { get; }
	}
}
