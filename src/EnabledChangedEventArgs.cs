/*
 * Carries an element's enabled state to enable and disable event handlers.
 */
namespace QuaraRix.Shared
{
    public class EnabledChangedEventArgs
    {
        /// <summary>
        /// Holds the new state on success, the unchanged state on failure.
        /// </summary>
        public bool Enabled { get; set; }
    }
}
