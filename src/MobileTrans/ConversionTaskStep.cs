/*
 * Names the steps of a conversion task, from checking parameters to adding to iTunes.
 */
namespace MobileTrans
{
	public enum ConversionTaskStep
	{
        None,
        CheckParams,
        InitConverter,
        Conversion,
        AddToItunes
	}
}
