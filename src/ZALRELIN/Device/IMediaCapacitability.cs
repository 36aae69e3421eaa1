/*
 * Exposes supported file extensions, encoding parameters and a MediaCapacitability value.
 */
namespace ZALRELIN.Device
{
	public interface IMediaCapacitability
	{
		string[] SupportFileExtensions { get; }

		IEncodeParams EncodeParams { get; }

		MediaCapacitability Capacitabilities { get;}
	}
}
