namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Names the engine's media info after the file it was read from.
	/// </summary>
	public class MediaFileInfo : IMediaFileInfo
	{
		IMediaInfo	info;

		public MediaFileInfo( IMediaInfo info, string fileName )
		{
			this.info	= info;
			FileName	= fileName;
		}

		public string FileName				{ get; private set; }
		public double Length				{ get { return info.Length; } }
		public IMediaProgramInfos Programs	{ get { return info.Programs; } }
	}
}
