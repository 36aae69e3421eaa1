/*
 * Reasons a conversion task can report for failing, plus None.
 */
namespace MobileTrans
{
    public enum ConversionTaskErrorReason
    {
        None,
        ParamError,
        ConverterError,
        NoEnoughSpace
    }
}
