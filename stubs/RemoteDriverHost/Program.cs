// Stand-in for the main program's remote-driver pipe server. It listens on the pipe
// "QuaraRix.RemoteDriver" with the library's own framing, answers each MsgRegister, prints one
// line for each message that a driver sends, and sends each line typed on its standard input:
//   trigger <ElementID> <FunctionID> [name=value ...]   runs a function of the driver
//   feedback <ControlID> <value>                        sends feedback to a control of the driver
// When the driver goes, it waits for the next one; it ends when its standard input closes.
using System;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using QuaraRix.Shared.API.IO;
using QuaraRix.Shared.Messages;
using QuaraRix.Shared.Parameters;

namespace RemoteDriverHost
{
    public static class Program
    {
        private static volatile PipeStreamWrapper<IMsgComm, IMsgComm> driver;

        public static void Main()
        {
            new Thread(Serve) { IsBackground = true }.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var message = ParseCommand(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
                var connection = driver;
                if (message == null)
                {
                    Console.WriteLine("usage: trigger <ElementID> <FunctionID> [name=value ...] | feedback <ControlID> <value>");
                }
                else if (connection == null)
                {
                    Console.WriteLine("no driver is connected");
                }
                else
                {
                    Send(connection, message);
                }
            }
        }

        private static void Serve()
        {
            while (true)
            {
                using (var pipe = new NamedPipeServerStream("QuaraRix.RemoteDriver", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
                {
                    Console.WriteLine("waiting for a driver on QuaraRix.RemoteDriver");
                    pipe.WaitForConnection();
                    var connection = new PipeStreamWrapper<IMsgComm, IMsgComm>(pipe);
                    driver = connection;
                    try
                    {
                        IMsgComm message;
                        while ((message = connection.ReadObject()) != null)
                        {
                            Receive(connection, message);
                        }
                    }
                    catch (IOException e)
                    {
                        Console.WriteLine("pipe error: " + e.Message);
                    }
                    driver = null;
                    Console.WriteLine("driver disconnected");
                }
            }
        }

        private static void Receive(PipeStreamWrapper<IMsgComm, IMsgComm> connection, IMsgComm message)
        {
            if (message is MsgRegister register)
            {
                var result = string.IsNullOrEmpty(register.DriverName) ? RegisterResult.MissingDriverName : RegisterResult.Success;
                Console.WriteLine("register {0} functions: {1} controls: {2} -> {3}", register.DriverName,
                    string.Join(", ", register.FunctionList?.Functions?.Select(f => f.ID) ?? Enumerable.Empty<string>()),
                    string.Join(", ", register.ControlsList?.Controls?.Select(c => c.ID) ?? Enumerable.Empty<string>()),
                    result);
                Send(connection, new MsgRegisterReply(result));
            }
            else if (message is MsgControlEvent controlEvent)
            {
                Console.WriteLine("control {0}/{1} {2} {3}", controlEvent.ElementID, controlEvent.ControlID, controlEvent.Type, controlEvent.value);
            }
            else if (message is MsgFunctionFeedback feedback)
            {
                Console.WriteLine("feedback {0}/{1} {2}", feedback.FeedbackElementID, feedback.AssociatedFunctionID, feedback.value);
            }
            else if (message is MsgLogEvent log)
            {
                Console.WriteLine("log {0} {1}: {2}", log.Level, log.ModuleID, log.Message);
            }
            else
            {
                Console.WriteLine("message " + message.GetType().Name);
            }
        }

        private static IMsgComm ParseCommand(string[] words)
        {
            if (words.Length >= 3 && words[0] == "trigger")
            {
                var parameters = new ParametersList();
                foreach (var pair in words.Skip(3).Select(w => w.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
                {
                    parameters.Set(pair[0], ParameterVar.CreateDynamic(ParseValue(pair[1])), true);
                }
                return new MsgFunctionTrigger { ElementID = words[1], FunctionID = words[2], ParametersList = parameters };
            }
            if (words.Length == 3 && words[0] == "feedback")
            {
                return new MsgControlFeedback { TargetControlID = words[1], FeedbackData = new MsgFunctionFeedback { value = ParseValue(words[2]) } };
            }
            return null;
        }

        private static object ParseValue(string text)
        {
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
            {
                return number;
            }
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double real))
            {
                return real;
            }
            if (bool.TryParse(text, out bool flag))
            {
                return flag;
            }
            return text;
        }

        private static void Send(PipeStreamWrapper<IMsgComm, IMsgComm> connection, IMsgComm message)
        {
            lock (connection)
            {
                connection.WriteObject(message);
            }
        }
    }
}
