using System.Runtime.InteropServices;

namespace QuaraRix.Shared.API.Native
{
	internal static class Kernel32
	{
		/// <summary>
		/// Waits up to timeout ms for an instance of the named pipe (\\server\pipe\name) to be free.
		/// </summary>
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool WaitNamedPipe(string name, uint timeout);
	}
}
