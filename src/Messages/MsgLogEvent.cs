/*
 * Log entry sent as a pipe message, serializable, with level, module, text and time.
 */
using System;

namespace QuaraRix.Shared.Messages
{
    [Serializable]
    public class MsgLogEvent : EventArgs, IMsgComm
    {
        public LogLevel Level;
        public string ModuleID;
        public string Message;
        public DateTime timestamp;
    }
}
