namespace QuaraRix.Shared.Messages
{
    /// <summary>
    /// The value of a PoseUpdate control event.
    /// </summary>
    public class PoseState
    {
    }
}
