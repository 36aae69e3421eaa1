using System.ComponentModel;

namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// One progress report; setting Cancel asks the converter to stop.
	/// </summary>
	public class MediaEncodeProgressEventArgs : CancelEventArgs
	{
		public MediaEncodeProgressEventArgs( MediaEncodingStep step, int percent )
		{
			Step	= step;
			Percent	= percent;
		}

		public MediaEncodingStep Step	{ get; private set; }
		public int Percent				{ get; private set; }
	}
}
