/*
 * Logging goes through a static factory whose provider must be set before the first CreateLogger
 * call; each call returns what the provider's Create makes.
 */
namespace VallaLio.Seed.Logging
{
    public interface ILogger
    {
        void LogInfo(string message, params object[] args);
    }

    public interface ILoggerProvider
    {
        ILogger Create();
    }

    public static class LoggerFactory
    {
        static ILoggerProvider provider;

        public static void SetProvider(ILoggerProvider loggerProvider)
        {
            provider = loggerProvider;
        }

        public static ILogger CreateLogger()
        {
            return provider.Create();
        }
    }
}
