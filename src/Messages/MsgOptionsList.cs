using System;
using QuaraRix.Shared.Parameters;

namespace QuaraRix.Shared.Messages
{

    /// <summary>
    /// Register a list of options on a driver
    /// </summary>
    [Serializable]
    public class MsgOptionsList
    {
        public ParameterDescriptor OptionsDescriptor { get; set; }
    }
}
