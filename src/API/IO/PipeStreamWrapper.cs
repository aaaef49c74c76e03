using System.IO.Pipes;

namespace QuaraRix.Shared.API.IO
{

	public class PipeStreamWrapper<TReadWrite> : PipeStreamWrapper<TReadWrite, TReadWrite> where TReadWrite : class
	{
		public PipeStreamWrapper(PipeStream stream) : base(stream)
		{ }
	}

}
