/*
 * Delegate types for the named pipe client and connection events: a connection opening or closing,
 * a received message, an error tied to a connection, and an error with no connection at all.
 */
using System;

namespace QuaraRix.Shared.API
{
    public delegate void ConnectionEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection)
		where TRead : class
		where TWrite : class;

	public delegate void ConnectionExceptionEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection, Exception exception)
		where TRead : class
		where TWrite : class;

	/// <summary>
	/// Has no connection argument, so NamedPipeClient can use it for failures in its connect
	/// worker, where no connection exists yet.
	/// </summary>
	public delegate void PipeExceptionEventHandler(Exception exception);

	public delegate void ConnectionMessageEventHandler<TRead, TWrite>(NamedPipeConnection<TRead, TWrite> connection, TRead message)
		where TRead : class
		where TWrite : class;
}
