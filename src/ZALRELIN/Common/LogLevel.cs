namespace ZALRELIN.Common
{
    /// <summary>
    /// How much a log line matters; Loger writes it as the line's category.
    /// </summary>
    public enum LogLevel
    {
        Verbose,
        Info,
        Error,
        ERROR = Error
    }
}
