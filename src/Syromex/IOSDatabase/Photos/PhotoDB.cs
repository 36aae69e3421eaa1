/*
 * Enums for media kind, thumbnail sizing mode and an image property.
 */
namespace Syromex.IOSDatabase.Photos
{
	public enum PhotoType
	{
		Photo = 0,
		Video = 1
	}

	public enum ThumbSizeMode
	{
		Zoom,
		Adjust
	}

	public enum ImagePropType
	{
		Orientation = 274
	}
}
