/*
 * Contract for a driver: descriptive strings and limits, its functions, controls and options as
 * list messages, and a ControlEvent event that delivers MsgControlEvent. MsgRegister implements
 * it.
 */
using QuaraRix.Shared.Messages;

namespace QuaraRix.Shared 
{
    public delegate void MsgControlEventHandler(object sender, MsgControlEvent e);

    public interface IShowDriver 
    {
        // General information about the Driver/DeviceMap (source)
        string DriverName { get; }
        string DriverGroup { get; }
        string DriverSuperGroup { get; }
        string Description { get; }
        string Author { get; }
        string AuthorContact { get; }
        int MaxInstances { get; }
        string TargetVersion { get; }

        MsgFunctionList FunctionList { get; }
        MsgControlsList ControlsList { get; }
        MsgOptionsList OptionsList { get; }

        event MsgControlEventHandler ControlEvent;
    }
}
