namespace GALLANIX.WebServer.Services
{
    /// <summary>Severity of a log line.</summary>
    public enum Severity
    {
        kInfo
    }
}
