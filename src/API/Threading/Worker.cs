using System;
using System.Threading;

namespace QuaraRix.Shared.API.Threading
{
	/// <summary>
	/// Runs one action on a background thread and tells whether it ended or threw. The abort of
	/// background threads when the process ends is not reported.
	/// </summary>
	internal class Worker
	{
		public event WorkerSucceededEventHandler Succeeded;
		public event WorkerExceptionEventHandler Error;

		public void DoWork(Action action)
		{
			new Thread(() => Run(action)) { IsBackground = true }.Start();
		}

		private void Run(Action action)
		{
			try
			{
				action();
			}
			catch (Exception e) when (!(e is ThreadAbortException))
			{
				Error?.Invoke(e);
				return;
			}
			Succeeded?.Invoke();
		}
	}
}
