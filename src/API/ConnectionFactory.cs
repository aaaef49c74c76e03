using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using QuaraRix.Shared.API.Native;

namespace QuaraRix.Shared.API
{
    internal static class ConnectionFactory
    {
        private static int _lastId;

        /// <summary>
        /// Create a connection using the specified pipe stream.
        /// </summary>
        /// <typeparam name="TRead">Reads from server to client</typeparam>
        /// <typeparam name="TWrite">Writes from client to server</typeparam>
        /// <param name="pipeStream">Pipe of newly created connection</param>
        /// <returns>Client connection</returns>
        public static NamedPipeConnection<TRead, TWrite> CreateConnection<TRead, TWrite>(PipeStream pipeStream)
            where TRead : class
            where TWrite : class
        {
            // Ids start at 1 and rise with each call for the life of the process; the third
            // connection gets id 3 and the name "Client 3".
            return new NamedPipeConnection<TRead, TWrite>(++_lastId, "Client " + _lastId, pipeStream);
        }
    }
}
