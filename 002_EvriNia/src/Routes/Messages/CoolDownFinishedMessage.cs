namespace EvriNia.Routes.Messages
{
    /// <summary>
    /// The ride is over, cool-down and all: its window closes.
    /// </summary>
    public class CoolDownFinishedMessage
    {
    }
}
