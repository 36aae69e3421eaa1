namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Tags written into the output file.
	/// </summary>
	public struct MetaDataInfo
	{
		public string	Artist;
		public string	Title;
		public string	TrackNumber;
		public string	Album;
		public string	Year;
		public string	Genre;
		public string	Publisher;
	}
}
