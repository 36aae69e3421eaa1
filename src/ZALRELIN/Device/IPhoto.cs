namespace ZALRELIN.Device
{
	/// <summary>
	/// Description of IPhoto.
	/// </summary>
	public interface IPhoto: IVisualMedia, IObjectIdKeyDataItem
	{
		/// <summary>
		/// Orientation as stored with the photo.
		/// </summary>
		PhotoOrientation Orientation { get;}

		double Longitude { get; }

		double Latitude { get; }
	}
}
