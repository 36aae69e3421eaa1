namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Output aspect ratio; Unknown keeps the source's.
	/// </summary>
	public enum AspectRatio
	{
		Unknown	= 0,
	}
}
