namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// A bitmap's pixels copied out for another process: 24-bit RGB rows, Stride bytes apart.
	/// </summary>
	public interface IMarshalBitmapData
	{
		int		Width	{ get; }
		int		Height	{ get; }
		int		Stride	{ get; }
		byte[]	Bits	{ get; }
	}
}
