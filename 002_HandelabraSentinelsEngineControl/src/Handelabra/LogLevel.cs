namespace Handelabra
{
    /// <summary>
    /// Severity of a Log message, lowest first. Messages below Log.Level are dropped.
    /// </summary>
    public enum LogLevel
    {
        Verbose,
        Debug,
        Warning,
        Error
    }
}
