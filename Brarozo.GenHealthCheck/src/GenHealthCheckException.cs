/*
 * The exception the health check raises for a fault of its own, such as an invalid installer
 * configuration, plus the enums shared by the checks and the summary.
 */
using System;

namespace Brarozo.GenHealthCheck
{
    public class GenHealthCheckException : Exception
    {
        public GenHealthCheckException(string message)
            : base(message)
        {
        }

        public GenHealthCheckException(Exception innerException, string message)
            : base(message, innerException)
        {
        }
    }

    public enum TestStatus
    {
        NotRun,
        InProgress,
        Pass,
        Warn,
        Fail,
        Skip,
    }

    /// <summary>
    /// What a failed check means for its step: Abort keeps Next disabled.
    /// </summary>
    public enum ActionOnError
    {
        Continue,
        Abort,
    }
}
