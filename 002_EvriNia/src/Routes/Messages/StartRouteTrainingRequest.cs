namespace EvriNia.Routes.Messages
{
    /// <summary>
    /// The rider starts the ride of the route's pre-training; a race ride's times count as the
    /// route's race records.
    /// </summary>
    public class StartRouteTrainingRequest
    {
        public StartRouteTrainingRequest(bool race)
        {
            Race = race;
        }

        public bool Race { get; private set; }
    }
}
