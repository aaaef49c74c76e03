/*
 * Driver registration message and its reply. At construction, MsgRegister copies a ShowDriver's
 * descriptive strings and its function and control lists into public properties and stamps the API
 * version. The driver itself stays in a field excluded from binary and XML serialization, and the
 * explicit IShowDriver list members read live data through it. MsgRegisterReply returns a
 * RegisterResult.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace QuaraRix.Shared.Messages
{
    [Serializable]
    public enum RegisterResult
    {
        /// <summary>
        /// Success is 0, and the rest follow in order as 1 to 5.
        /// </summary>
        Success = 0, IDNotValid, TimeOut, APIVersionMismatch, MissingDriverName, DuplicateRegistration
    }
    
    [Serializable]
    public class MsgRegisterReply : IMsgComm
    {
        public MsgRegisterReply(RegisterResult result)
        {
            Result = result;
        }
        public RegisterResult Result;
    }

    /// <summary>
    /// Registers the driver itself. It registers the full driver class.
    /// </summary>
    [Serializable]
    [XmlRoot("MsgRegister")]
    public class MsgRegister : IMsgComm, IShowDriver
    {
        public MsgRegister(ShowDriver element)
        {
            // Version of the loaded assembly that defines MsgRegister.
            APIVersion = System.Reflection.Assembly.GetAssembly(typeof(MsgRegister)).GetName().Version;
            childDriver = element;
            // With a null element, only APIVersion is set.
            if (element != null)
            {
                DriverName = childDriver.DriverName;
                Description = childDriver.Description;
                Author = childDriver.Author;
                AuthorContact = childDriver.AuthorContact;
                TargetVersion = childDriver.TargetVersion;
                // Through the explicit interface, each list is a new message wrapping the driver's
                // own collection; no options list is copied.
                FunctionList = ((IShowDriver)childDriver).FunctionList;
                ControlsList = ((IShowDriver)childDriver).ControlsList;
            }
        }

        [NonSerialized]
        [XmlIgnore]
        private ShowDriver childDriver;

        public System.Version APIVersion { get; set; }
        public string DriverName { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
        public string AuthorContact { get; set; }
        public string TargetVersion { get; set; }


        [XmlArray("Functions")]
        [XmlArrayItem("Function", typeof(Function))]
        public MsgFunctionList FunctionList { get; set; }
        [XmlArray("Controls")]
        [XmlArrayItem("Control", typeof(ElementControl))]
        public MsgControlsList ControlsList { get; set; }

        // Map the execution interface directly
        MsgFunctionList IShowDriver.FunctionList => new MsgFunctionList { Functions = childDriver.FunctionList };
        MsgControlsList IShowDriver.ControlsList => new MsgControlsList { Controls = childDriver.Controls};
        MsgOptionsList IShowDriver.OptionsList => new MsgOptionsList { OptionsDescriptor = childDriver.OptionsDescriptor };
        /// <summary>
        /// These are constants here; nothing is taken from the driver.
        /// </summary>
        public string DriverGroup => "";
        public string DriverSuperGroup => "";
        public int MaxInstances => 1;

        public event MsgControlEventHandler ControlEvent;
    }
}
