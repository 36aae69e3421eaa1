namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Same values as ZALRELIN.Device.EPVideoResizeStyle.
	/// </summary>
	public enum VideoZoomMode
	{
		Undefine		= -1,
		FullScreen		= 0,
		KeepScale		= 1,
		ResizeTo16_9	= 2,
		ResizeTo4_3		= 3,
		LetterBox		= 4,
		PanScan			= 5,
	}
}
