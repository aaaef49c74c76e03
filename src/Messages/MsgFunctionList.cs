using System;
using System.ComponentModel;

namespace QuaraRix.Shared.Messages
{
    /// <summary>
    /// Register a list of functions on a driver
    /// </summary>
    [Serializable]
    public class MsgFunctionList
    {
        // Changed by XmlArray/XmlArrayItem
        public BindingList<Function> Functions;
    }
}
