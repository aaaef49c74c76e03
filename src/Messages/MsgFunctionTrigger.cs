using Newtonsoft.Json;
using QuaraRix.Shared.Parameters;
using System;

namespace QuaraRix.Shared.Messages
{
    [Serializable]
    public class MsgFunctionTrigger : IMsgComm
    {
        // Function to execute
        // Elem ID
        public string ElementID;
        public String FunctionID;

        // Execution Parameters
        public ParametersList ParametersList;
        public ParameterDescriptor Descriptor;

        // Triggered By
        public MsgControlEvent ControlEvent;

        // Signal Flow (traced)
        [JsonIgnore]
        public SignalFlow SignalFlow = new SignalFlow{};
    }
}
