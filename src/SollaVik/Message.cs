namespace SollaVik
{
    /// <summary>
    /// Base of every message sent through Messenger; listeners are keyed by the exact type.
    /// </summary>
    public class Message
    {
    }
}
