namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// How the output is split into several files; None writes one file.
	/// </summary>
	public enum SplitStyle
	{
		None	= 0,
	}
}
