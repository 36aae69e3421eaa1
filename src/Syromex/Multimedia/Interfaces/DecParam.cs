namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Which program, track and sub-track to decode; DirectCopy passes the stream through.
	/// </summary>
	public class DecParam
	{
		public int	ProgramID;
		public int	Track;
		public int	SubTrack;
		public bool	DirectCopy;
	}
}
