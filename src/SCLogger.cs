/*
 * Sends log messages to the subscribers of the static LogEvent, or to the console when there are
 * none. An instance carries a module ID and a level filter that defaults to Error, and it passes
 * the messages that survive the filter to the static Log. Log raises the event synchronously,
 * while LogException starts each subscriber asynchronously through BeginInvoke.
 */
using System;

using QuaraRix.Shared.Messages;

namespace QuaraRix.Shared
{
    public class SCLogger
    {
        public static event SCLoggerLogEventHandler LogEvent;

        private string ModuleIdentifier;
        LogLevel level = LogLevel.Error;

        public SCLogger(String moduleID)
        {
            if (moduleID == null)
            {
                throw new ArgumentNullException("moduleID");
            }
            ModuleIdentifier = moduleID;
        }

        public void SetLogLevel(LogLevel level)
        {
            this.level = level;
        }

        public void Log(LogLevel level, String message)
        {
            // Passes a message whose level is at or below the configured level by enum value, and
            // always passes Success.
            if (level <= this.level || level == LogLevel.Success)
            {
                Log(level, ModuleIdentifier, message);
            }
        }

        public static void Log(LogLevel level, String moduleID, String message)
        {
            if (LogEvent != null)
            {
                MsgLogEvent evt = new MsgLogEvent();
                evt.Level = level;
                evt.ModuleID = moduleID;
                evt.Message = message;
                // Stamped with the local time of the call.
                evt.timestamp = DateTime.Now;
                LogEvent.Invoke(null, evt);
            }
            else
            {
                Console.WriteLine("<" + moduleID + "> " + message);
            }
        }

        public static void LogException(LogLevel level, String moduleID, Exception ex)
        {
            if (LogEvent != null)
            {
                MsgLogEvent evt = new MsgLogEvent();
                evt.Level = level;
                evt.ModuleID = moduleID;
                // Only the exception message is logged, not its type or stack trace.
                evt.Message = ex.Message;
                evt.timestamp = DateTime.Now;
                foreach (var d in LogEvent.GetInvocationList())
                    ((SCLoggerLogEventHandler)d).BeginInvoke(null, evt, null, null);
            }
            else
            {
                Console.WriteLine("<" + moduleID + "> " + ex.Message);
            }
        }

        public String GetModuleID()
        {
            return ModuleIdentifier;
        }
    }
}
