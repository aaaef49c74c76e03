/*
 * Handler for log events, and log levels valued 0 for Undefined through 6 for Success.
 */
using QuaraRix.Shared.Messages;
using System;

namespace QuaraRix.Shared
{
    public delegate void SCLoggerLogEventHandler(object sender, MsgLogEvent e);
    [Serializable]
    public enum LogLevel
    {
        Undefined,
        Critical,
        Error,
        Warning,
        Information,
        Verbose,
        Success
    }
}
