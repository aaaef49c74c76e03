/*
 * Connects a ShowDriver to the main program and relays messages both ways. Connect starts a pipe
 * client that reconnects on its own. Each connect callback runs Register, which sends MsgRegister
 * and blocks on lockRegisterReply until Client_ServerMessage stores the reply and pulses, or until
 * RegisterTimeOut passes. Driver events go out through ForwardEvent. Feedback and function
 * triggers from the server reach the driver under the same reply lock. Connected and Disconnected
 * are raised from the pipe's own callbacks.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;

using System.Xml.Serialization;
using QuaraRix.Shared.Messages;

using System.Xml.Schema;
using QuaraRix.Shared.API;

namespace QuaraRix.Shared {
    /// <summary>
    /// Links one ShowDriver to the main program over the local pipe "QuaraRix.RemoteDriver". It
    /// registers the driver on every connect and forwards its events only after registration
    /// returned Success.
    /// </summary>
    public class SCAPIConnector
    {
        /// <summary>
        /// Every use of the client takes lockClient, including Send and Register, so pushes do not
        /// interleave with Start or Stop.
        /// </summary>
        NamedPipeClient<IMsgComm> client = null;
        private object lockClient = new object();

        /// <summary>
        /// Null until a reply arrives. Connect and each Register reset it, so events are held back
        /// again until the next Success.
        /// </summary>
        MsgRegisterReply registerReply = null;
        private object lockRegisterReply = new object();
        public int ConnectTimeOut { get; set; } = 500;
        /// <summary>
        /// Milliseconds that Register waits for MsgRegisterReply before it returns a TimeOut reply.
        /// </summary>
        public int RegisterTimeOut { get; set; } = 500;

        private ShowDriver element;

        public event EventHandler Connected;
        public event EventHandler Disconnected;

        public SCAPIConnector(ShowDriver element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            this.element = element;

            // Handlers are attached before the pipe exists. ForwardEvent drops events until a Success
            // register reply is stored.
            element.ControlEvent += new MsgControlEventHandler(ForwardEvent);
            element.FunctionFeedbackEvent += new MsgFunctionFeedbackHandler(ForwardEvent);
            element.LogEvent += new MsgLogEventHandler(ForwardEvent);

            lock (lockClient)
            {
                client = new NamedPipeClient<IMsgComm>("QuaraRix.RemoteDriver", ".");
                client.AutoReconnect = true;
                client.ServerMessage += new ConnectionMessageEventHandler<IMsgComm, IMsgComm>(Client_ServerMessage);
                client.Connected += new ConnectionEventHandler<IMsgComm, IMsgComm>(Client_Connected);
                client.Disconnected += new ConnectionEventHandler<IMsgComm, IMsgComm>(Client_Disconnected);
                client.Error += new PipeExceptionEventHandler(Client_Error);
            }
        }

        private void Client_Connected(NamedPipeConnection<IMsgComm, IMsgComm> connection)
        {
            if (element != null)
            {
                // Registration finishes or times out before Connected is raised, so subscribers
                // see the stored outcome.
                Register(element);
            }
            if (Connected != null)
            {
                Connected.Invoke(this, new EventArgs());
            }            
        }

        public void Connect()
        {
            lock (lockClient)
            {
                // Clearing the reply first stops ForwardEvent from sending until the new
                // connection has registered.
                registerReply = null;
                client.Start();
                client.WaitForConnection(ConnectTimeOut);
            }
        }

        public void Disconnect()
        {
            lock (lockClient)
            {
                if (client == null)
                {
                    return;
                }
                client.Stop();
            }
        }

        public MsgRegisterReply GetRegistrationReply()
        {
            return registerReply;
        }

        private MsgRegisterReply Register(ShowDriver element)
        {
            lock (lockClient)
            {
                lock (lockRegisterReply)
                {
                    registerReply = null;
                    Send(new MsgRegister(element));

                    // Monitor.Wait releases lockRegisterReply so that Client_ServerMessage can
                    // store the reply and pulse. On timeout a TimeOut reply is returned, but
                    // registerReply stays null.
                    if (!Monitor.Wait(lockRegisterReply, RegisterTimeOut))
                    {
                        return new MsgRegisterReply(RegisterResult.TimeOut);
                    }
                    this.element = element;
                    return registerReply;
                }
            }
        }

        void ForwardEvent(Object sender, IMsgComm e)
        {
            // Reads the field once, so the null check and the Success test use the same reply.
            var reply = registerReply;
            if (reply != null && reply.Result == RegisterResult.Success)
            {
                Send(e);
            }
        }

        private void Client_Error(Exception exception)
        {
            Console.WriteLine("SC API Error: " + exception.ToString());
        }

        private void Client_Disconnected(NamedPipeConnection<IMsgComm, IMsgComm> connection)
        {
            if (Disconnected != null)
            {
                Disconnected.Invoke(this, new EventArgs());
            }
        }

        private void Client_ServerMessage(NamedPipeConnection<IMsgComm, IMsgComm> connection, IMsgComm message)
        {
            if (message is MsgRegisterReply)
            {
                lock (lockRegisterReply)
                {
                    registerReply = message as MsgRegisterReply;
                    Monitor.PulseAll(lockRegisterReply);
                }
            }
            else if (message is MsgControlFeedback)
            {
                // Taking the reply lock makes driver calls wait for each other and for any
                // registration reply being stored.
                lock (lockRegisterReply)
                {
                    MsgControlFeedback fd = message as MsgControlFeedback;
                    element?.HandleFeedback(fd.TargetControlID, fd.FeedbackData);
                }
            }
            else if (message is MsgFunctionTrigger)
            {
                lock (lockRegisterReply)
                {
                    MsgFunctionTrigger msgFuncTrig = message as MsgFunctionTrigger;
                    element?.ExecuteFunction(msgFuncTrig);
                }
            }
            else
            {
                // Any other message type is only written to the console.
                Console.WriteLine("Server says: {0}", message.ToString());
            }
        }


        private void Send(IMsgComm message)
        {
            lock(lockClient)
            {
                if (client == null) return;
                client.PushMessage(message);
            }
        }
    }
}
