using System;
using System.ComponentModel;

namespace QuaraRix.Shared.Messages
{
    /// <summary>
    /// Register a list of controls on a driver
    /// </summary>
    [Serializable]
    public class MsgControlsList
    {
        public BindingList<ElementControl> Controls;
    }
}
