/*
 * Checks the link between a driver and the host over a named pipe, with the test playing the host
 * by opening the pipe server. SCAPIConnector connects and sends MsgRegister. Once a reply arrives,
 * it forwards control events, feedback and log lines, and runs incoming function triggers and
 * control feedback on the driver. When the server goes away it dials the next server on its own. A
 * second test sends framed objects over an anonymous pipe with the JSON, XML and binary
 * serializers chosen through ExtensibilityPoint.
 */
using System;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;
using QuaraRix.Shared.API.IO;
using QuaraRix.Shared.API.IO.Serialization;
using QuaraRix.Shared.Messages;
using Xunit;

namespace QuaraRix.Shared.Tests
{
    public class RemoteDriverTests
    {
        private static NamedPipeServerStream Server()
        {
            // The connector dials this name. A single allowed instance means one driver at a time,
            // and the asynchronous option backs WaitForConnectionAsync.
            return new NamedPipeServerStream("QuaraRix.RemoteDriver", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        }

        private static IMsgComm Read(PipeStreamWrapper<IMsgComm> pipe)
        {
            // Reading on a task with a timeout keeps a missing message from hanging the test.
            var read = Task.Run(() => pipe.ReadObject());
            Assert.True(read.Wait(10000), "nothing came over the pipe");
            return read.Result;
        }

        private static PipeStreamWrapper<IMsgComm> Accept(NamedPipeServerStream server)
        {
            Assert.True(server.WaitForConnectionAsync().Wait(10000), "the driver did not connect");
            return new PipeStreamWrapper<IMsgComm>(server);
        }

        [Fact]
        public void ADriverRegistersForwardsAfterSuccessRunsTriggersAndReconnects()
        {
            var driver = new TestDriver();
            string played = null;
            driver.Func(new Function("Play", "", ControlType.Button), t => played = t.ParametersList["Cue"].ToString());
            var connector = new SCAPIConnector(driver) { RegisterTimeOut = 5000 };
            var connected = new SemaphoreSlim(0);
            var disconnected = new SemaphoreSlim(0);
            connector.Connected += (s, e) => connected.Release();
            connector.Disconnected += (s, e) => disconnected.Release();

            using (var server = Server())
            {
                // Connect runs while the server is open, then Accept waits for the driver to dial
                // in. The first object it sends is MsgRegister.
                connector.Connect();
                var pipe = Accept(server);
                Assert.IsType<MsgRegister>(Read(pipe));
                // After a Success reply, Connected fires and the reply is kept for
                // GetRegistrationReply.
                pipe.WriteObject(new MsgRegisterReply(RegisterResult.Success));
                Assert.True(connected.Wait(10000));
                Assert.Equal(RegisterResult.Success, connector.GetRegistrationReply().Result);

                // Events raised on the driver go out over the pipe in order: control event,
                // feedback, then the log entry.
                driver.GenerateControlEvent(driver, new MsgControlEvent { ControlID = "Go", Type = ControlEventType.ButtonPressed });
                Assert.Equal("Go", Assert.IsType<MsgControlEvent>(Read(pipe)).ControlID);
                driver.GenerateFunctionFeedbackEvent(driver, new MsgFunctionFeedback { AssociatedFunctionID = "Play" });
                Assert.Equal("Play", Assert.IsType<MsgFunctionFeedback>(Read(pipe)).AssociatedFunctionID);
                driver.Log(LogLevel.Warning, "hot");
                Assert.Equal("hot", Assert.IsType<MsgLogEvent>(Read(pipe)).Message);

                var parameters = new Parameters.ParametersList();
                parameters.Set("Cue", Parameters.ParameterVar.CreateInt(3));
                // The trigger runs the Play handler with Cue 3, and the control feedback lands in
                // driver.Feedback as "Go=0.5". The test waits only on Feedback before reading
                // played too, relying on the two being handled in the order written.
                pipe.WriteObject(new MsgFunctionTrigger { FunctionID = "Play", ParametersList = parameters });
                pipe.WriteObject(new MsgControlFeedback { TargetControlID = "Go", FeedbackData = new MsgFunctionFeedback { value = 0.5 } });
                Assert.True(SpinWait.SpinUntil(() => driver.Feedback.Count == 1, 10000));
                Assert.Equal(("3", "Go=0.5"), (played, driver.Feedback[0]));
            }
            // Disposing the server ends the connection and raises Disconnected.
            Assert.True(disconnected.Wait(10000));

            // Connect is not called again: the connector dials the new server by itself.
            using (var server = Server())
            {
                var pipe = Accept(server);
                Assert.IsType<MsgRegister>(Read(pipe));
                // A failure reply such as MissingDriverName still raises Connected.
                pipe.WriteObject(new MsgRegisterReply(RegisterResult.MissingDriverName));
                Assert.True(connected.Wait(10000));

                driver.GenerateControlEvent(driver, new MsgControlEvent { ControlID = "Go" });
                connector.Disconnect();
                // The control event raised after the failed registration is not forwarded, and
                // Disconnect closes the pipe, so the read gives null.
                Assert.Null(Read(pipe));
            }
        }

        [Fact]
        public void FramesCarryObjectsWithEachSerializer()
        {
            // CreateSerializer is a shared static hook. The original is kept and restored in
            // finally so other tests keep the default.
            var original = ExtensibilityPoint.CreateSerializer;
            try
            {
                using (var server = new AnonymousPipeServerStream(PipeDirection.Out))
                using (var client = new AnonymousPipeClientStream(PipeDirection.In, server.ClientSafePipeHandle))
                {
                    var json = new PipeStreamWriter<IMsgComm>(server);
                    var jsonReader = new PipeStreamReader<IMsgComm>(client);
                    // Non-ASCII text survives the frame.
                    json.WriteObject(new MsgControlEvent { ControlID = "Lumière", value = 0.25 });
                    var read = Assert.IsType<MsgControlEvent>(jsonReader.ReadObject());
                    Assert.Equal(("Lumière", 0.25), (read.ControlID, read.ValueDouble));
                    // A control event holding an ArrayList reads back as null, and the frames
                    // after it still read correctly.
                    json.WriteObject(new MsgControlEvent { ControlID = "Go", value = new System.Collections.ArrayList { 1 } });
                    Assert.Null(jsonReader.ReadObject());

                    // New writers and readers are made after each switch so they use the newly
                    // chosen serializer.
                    ExtensibilityPoint.CreateSerializer = () => new XMLFormatterSerializer();
                    new PipeStreamWriter<string>(server).WriteObject("cue 1");
                    Assert.Equal("cue 1", new PipeStreamReader<string>(client).ReadObject());

                    ExtensibilityPoint.CreateSerializer = () => new BinaryFormatterSerializer();
                    new PipeStreamWriter<MsgControlEvent>(server).WriteObject(new MsgControlEvent { ControlID = "Go", Type = ControlEventType.FaderMoved });
                    var binaryReader = new PipeStreamReader<MsgControlEvent>(client);
                    Assert.Equal(ControlEventType.FaderMoved, binaryReader.ReadObject().Type);

                    // Closing the writing end makes the next read return null, and the reader then
                    // reports that it is not connected.
                    server.Close();
                    Assert.Null(binaryReader.ReadObject());
                    Assert.False(binaryReader.IsConnected);
                }
            }
            finally
            {
                ExtensibilityPoint.CreateSerializer = original;
            }
        }
    }
}
