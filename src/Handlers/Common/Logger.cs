using System;
using GALLANIX.WebServer.Services;

namespace GALLANIX.WebServer.Handlers.Common
{
    /// <summary>Writes the web server's log lines to the console.</summary>
    public static class Logger
    {
        public static void Write(Severity severity, string message)
        {
            Console.WriteLine($"[{severity}] {message}");
        }
    }
}
