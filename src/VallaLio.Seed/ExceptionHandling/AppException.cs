using System;

namespace VallaLio.Seed.ExceptionHandling
{
    /// <summary>
    /// Application failure carrying a code that callers can match, e.g. "ConfigurationNotExists".
    /// </summary>
    public class AppException : Exception
    {
        public AppException(string message) : base(message)
        {
        }

        public AppException(string message, string code, Exception innerException = null) : base(message, innerException)
        {
            Code = code;
        }

        public string Code { get; private set; }
    }
}
