/*
 * Creates a single-instance, two-way, byte-mode named-pipe server; CreateAndConnectPipe also
 * blocks until a client connects.
 */
using System.IO.Pipes;

namespace QuaraRix.Shared.API
{
	internal static class PipeServerFactory
	{
		public static NamedPipeServerStream CreateAndConnectPipe(string pipeName, PipeSecurity pipeSecurity)
		{
			var pipe = CreatePipe(pipeName, pipeSecurity);
			pipe.WaitForConnection();
			return pipe;
		}

		public static NamedPipeServerStream CreatePipe(string pipeName, PipeSecurity pipeSecurity)
		{
			return new NamedPipeServerStream(
                pipeName, 
                PipeDirection.InOut,
                1,
				PipeTransmissionMode.Byte,
				PipeOptions.WriteThrough | PipeOptions.Asynchronous,
				inBufferSize: 0,
				outBufferSize: 0,
				pipeSecurity: pipeSecurity);
		}
        
	}
}
