using System;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Threading;
using QuaraRix.Shared.API.IO;
using QuaraRix.Shared.API.Threading;

namespace QuaraRix.Shared.API
{
	/// <summary>
	/// One connected pipe: reads messages on one background worker and writes pushed messages, in
	/// order, on another.
	/// </summary>
	public class NamedPipeConnection<TRead, TWrite>
		where TRead : class
		where TWrite : class
	{
		private readonly PipeStreamWrapper<TRead, TWrite> _streamWrapper;
		private readonly BlockingCollection<TWrite> _writeQueue = new BlockingCollection<TWrite>();
		private int _closed;

		internal NamedPipeConnection(int id, string name, PipeStream serverStream)
		{
			Id = id;
			Name = name;
			_streamWrapper = new PipeStreamWrapper<TRead, TWrite>(serverStream);
		}

		public int Id { get; }
		public string Name { get; }

		/// <summary>
		/// Raised once, when the pipe closes from either side.
		/// </summary>
		public event ConnectionEventHandler<TRead, TWrite> Disconnected;
		public event ConnectionMessageEventHandler<TRead, TWrite> ReceiveMessage;
		public event ConnectionExceptionEventHandler<TRead, TWrite> Error;

		public void Open()
		{
			Run(ReadPipe);
			Run(WritePipe);
		}

		/// <summary>
		/// Queues the message for writing; it is dropped once the connection is closed.
		/// </summary>
		public void PushMessage(TWrite message)
		{
			try
			{
				_writeQueue.Add(message);
			}
			catch (InvalidOperationException)
			{
			}
		}

		public void Close()
		{
			if (Interlocked.Exchange(ref _closed, 1) != 0)
			{
				return;
			}
			_writeQueue.CompleteAdding();
			_streamWrapper.Close();
			Disconnected?.Invoke(this);
		}

		private void Run(Action loop)
		{
			var worker = new Worker();
			worker.Succeeded += Close;
			worker.Error += OnError;
			worker.DoWork(loop);
		}

		private void OnError(Exception exception)
		{
			// A pipe closed by this side ends its loops with an exception that is no error
			if (_closed == 0)
			{
				Error?.Invoke(this, exception);
			}
			Close();
		}

		private void ReadPipe()
		{
			TRead message;
			while ((message = _streamWrapper.ReadObject()) != null)
			{
				ReceiveMessage?.Invoke(this, message);
			}
		}

		private void WritePipe()
		{
			foreach (var message in _writeQueue.GetConsumingEnumerable())
			{
				_streamWrapper.WriteObject(message);
			}
		}
	}
}
