using Caliburn.Micro;
using alroVel;
using alroVel.User;
using EvriNia.Main;

namespace EvriNia.Training
{
    /// <summary>
    /// The screen before a ride: the signed-in rider's checks before the start.
    /// </summary>
    public abstract class PretrainingViewModelBase : ViewModelBase
    {
        protected readonly dravivioUser _user = IoC.Get<dravivioApplicationBackend>().LoggedUser;
    }
}
