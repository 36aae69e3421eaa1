namespace ZALRELIN.Common
{
    /// <summary>
    /// Percent-encoding of URL text ("a%20b" and "a b").
    /// </summary>
    public interface IURLCoder
    {
        string RemovingPercentEncoding(string text);

        string AddingPercentEncoding(string text);
    }
}
