using alroVel.User;
using EvriNia.Helper;

namespace EvriNia.Routes.PreTraining
{
    /// <summary>
    /// Another rider of this computer, on a trainer of their own, who rides the route at the same
    /// time; the display shows the rider's ride.
    /// </summary>
    public interface IRealPartner
    {
        dravivioUser User { get; }

        ScreenInfo Screen { get; }
    }
}
