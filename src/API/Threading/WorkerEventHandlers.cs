/*
 * Callback signatures reporting a worker's failure, with its exception, or its success.
 */
using System;

namespace QuaraRix.Shared.API.Threading
{
	internal delegate void WorkerExceptionEventHandler(Exception exception);

    internal delegate void WorkerSucceededEventHandler();
}
