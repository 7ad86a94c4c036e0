using System.Diagnostics;

namespace VallaLio.Seed.Logging
{
    /// <summary>
    /// Writes to the trace listeners of the configuration.
    /// </summary>
    public class TraceLogger : ILogger
    {
        public void LogInfo(string message, params object[] args)
        {
            Trace.TraceInformation(message, args);
        }
    }

    public class TraceLoggerProvider : ILoggerProvider
    {
        public ILogger Create()
        {
            return new TraceLogger();
        }
    }
}
