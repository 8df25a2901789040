/*
 * Empty message that tells the pretraining view model to start its race.
 */
namespace EvriNia.OnlineRaces
{
    public class StartOnlineRaceMessage
    {
    }
}
