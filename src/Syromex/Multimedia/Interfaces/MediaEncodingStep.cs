namespace Syromex.Multimedia.Interfaces
{
	/// <summary>
	/// Steps reported by the converter. Decoding to Encoding follow the engine's progress codes 1..7;
	/// Proceeding is the encoding progress seen by the task that runs the converter.
	/// </summary>
	public enum MediaEncodingStep
	{
		Analyzing				= 0,
		Decoding				= 1,
		AddExternalSubtitle		= 2,
		DetachInternalSubtitle	= 3,
		RenderInternalSubtitle	= 4,
		RenderExternalSubtitle	= 5,
		RenderWaterMark			= 6,
		Encoding				= 7,
		Proceeding				= Encoding,
		Started					= 8,
		Failed					= 9,
		Stoped					= 10,
		Stopped					= 11,
		Forced					= 12,
	}
}
