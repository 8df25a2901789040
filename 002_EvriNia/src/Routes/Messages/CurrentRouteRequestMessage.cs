namespace EvriNia.Routes.Messages
{
    /// <summary>
    /// Asks the route's pre-training for its route; it answers with CurrentRouteResponseMessage.
    /// </summary>
    public class CurrentRouteRequestMessage
    {
    }
}
