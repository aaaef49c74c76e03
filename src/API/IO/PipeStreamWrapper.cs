using System.IO.Pipes;

namespace QuaraRix.Shared.API.IO
{

	public class PipeStreamWrapper<TReadWrite> : PipeStreamWrapper<TReadWrite, TReadWrite> where TReadWrite : class
	{
		public PipeStreamWrapper(PipeStream stream) : base(stream)
		{ }
	}

	/// <summary>
	/// A pipe stream that reads TRead objects and writes TWrite objects, each framed by its length.
	/// </summary>
	public class PipeStreamWrapper<TRead, TWrite>
		where TRead : class
		where TWrite : class
	{
		private readonly PipeStreamReader<TRead> _reader;
		private readonly PipeStreamWriter<TWrite> _writer;

		public PipeStreamWrapper(PipeStream stream)
		{
			BaseStream = stream;
			_reader = new PipeStreamReader<TRead>(stream);
			_writer = new PipeStreamWriter<TWrite>(stream);
		}

		public PipeStream BaseStream { get; }

		/// <summary>
		/// Returns null when the other side has closed the pipe.
		/// </summary>
		public TRead ReadObject()
		{
			return _reader.ReadObject();
		}

		public void WriteObject(TWrite obj)
		{
			_writer.WriteObject(obj);
		}

		public void Close()
		{
			BaseStream.Close();
		}
	}

}
