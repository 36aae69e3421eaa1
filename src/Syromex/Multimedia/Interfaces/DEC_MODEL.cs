namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// How a source is decoded: from a file, or from a stream the caller hands over.
	/// </summary>
	public enum DEC_MODEL
	{
		DECM_FILT	= 0,
		DECM_LT		= 1,
	}
}
