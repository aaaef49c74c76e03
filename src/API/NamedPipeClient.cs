using System;
using System.Threading;
using QuaraRix.Shared.API.Threading;

namespace QuaraRix.Shared.API
{
	public class NamedPipeClient<TReadWrite> : NamedPipeClient<TReadWrite, TReadWrite> where TReadWrite : class
	{
		public NamedPipeClient(string pipeName, string serverName) : base(pipeName, serverName)
		{ }
	}

	/// <summary>
	/// Keeps one connection to a named pipe server, made on a background worker.
	/// </summary>
	/// <typeparam name="TRead">Reads from server to client</typeparam>
	/// <typeparam name="TWrite">Writes from client to server</typeparam>
	public class NamedPipeClient<TRead, TWrite>
		where TRead : class
		where TWrite : class
	{
		private readonly string _pipeName;
		private readonly string _serverName;
		private readonly ManualResetEvent _connected = new ManualResetEvent(false);
		private volatile NamedPipeConnection<TRead, TWrite> _connection;
		private volatile bool _stopped;

		public NamedPipeClient(string pipeName, string serverName)
		{
			_pipeName = pipeName;
			_serverName = serverName;
		}

		/// <summary>
		/// Connect again after the server closed the connection, until Stop.
		/// </summary>
		public bool AutoReconnect { get; set; }

		public event ConnectionMessageEventHandler<TRead, TWrite> ServerMessage;
		public event ConnectionEventHandler<TRead, TWrite> Connected;
		public event ConnectionEventHandler<TRead, TWrite> Disconnected;
		public event PipeExceptionEventHandler Error;

		/// <summary>
		/// Connects in the background, waiting for the server as long as it takes.
		/// </summary>
		public void Start()
		{
			_stopped = false;
			var worker = new Worker();
			worker.Error += OnError;
			worker.DoWork(ConnectPipe);
		}

		/// <summary>
		/// Returns true when the client is connected within the given milliseconds.
		/// </summary>
		public bool WaitForConnection(int millisecondsTimeout)
		{
			return _connected.WaitOne(millisecondsTimeout);
		}

		public void Stop()
		{
			_stopped = true;
			_connection?.Close();
		}

		/// <summary>
		/// Sends the message to the server; it is dropped while there is no connection.
		/// </summary>
		public void PushMessage(TWrite message)
		{
			_connection?.PushMessage(message);
		}

		private void ConnectPipe()
		{
			var pipe = PipeClientFactory.CreateAndConnectPipe(_pipeName, _serverName);
			if (_stopped)
			{
				pipe.Close();
				return;
			}
			var connection = ConnectionFactory.CreateConnection<TRead, TWrite>(pipe);
			connection.ReceiveMessage += (c, message) => ServerMessage?.Invoke(c, message);
			connection.Disconnected += OnDisconnected;
			connection.Error += (c, exception) => OnError(exception);
			_connection = connection;
			connection.Open();
			_connected.Set();
			Connected?.Invoke(connection);
		}

		private void OnDisconnected(NamedPipeConnection<TRead, TWrite> connection)
		{
			_connected.Reset();
			Disconnected?.Invoke(connection);
			if (AutoReconnect && !_stopped)
			{
				Start();
			}
		}

		private void OnError(Exception exception)
		{
			Error?.Invoke(exception);
		}
	}
}
