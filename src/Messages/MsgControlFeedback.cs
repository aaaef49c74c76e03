using System;

// A feedback targeted to a specific control (request) 
namespace QuaraRix.Shared.Messages
{
    [Serializable]
    public class MsgControlFeedback : IMsgComm
    {
        public string TargetControlID;
        public MsgFunctionFeedback FeedbackData;
    }
}
