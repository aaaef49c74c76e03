/*
 * Handler delegates for element notifications, logs and feedback, and the element contract: an ID,
 * an enabled flag, a settable log level, and ExecuteFunction, which takes a MsgFunctionTrigger and
 * returns an untyped object.
 */
using System;
using QuaraRix.Shared.Messages;

namespace QuaraRix.Shared 
{
    public delegate void EnabledChangedHandler(object sender, EnabledChangedEventArgs e);

    public delegate void FunctionExecEventHandler(object sender, MsgFunctionTrigger trigger);

    public delegate void MsgFunctionFeedbackHandler(object sender, MsgFunctionFeedback e);

    public delegate void MsgLogEventHandler(object sender, MsgLogEvent e);

    public delegate void MsgTargetedFeedbackEventHandler(object sender, MsgControlFeedback e);

    public delegate void RenamedHandler(object sender, EventArgs e);

    public interface IShowElement
    {
        string ID { get; }
        bool IsEnabled { get; }

        void SetLogLevel(LogLevel level);
        object ExecuteFunction(MsgFunctionTrigger executeFunction);
    }
}
