namespace QuaraRix.Shared.Messages
{
    /// <summary>
    /// A message that travels over the pipe between a remote driver and the main program.
    /// </summary>
    public interface IMsgComm
    {
    }
}
