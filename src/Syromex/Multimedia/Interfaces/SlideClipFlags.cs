namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Whether the engine opens or closes a source's stream.
	/// </summary>
	public enum SlideClipFlags
	{
		Open	= 0,
		Close	= 1,
	}
}
