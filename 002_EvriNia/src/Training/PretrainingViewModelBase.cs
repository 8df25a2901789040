using Caliburn.Micro;
using alroVel;
using alroVel.User;
using EvriNia.Main;

namespace EvriNia.Training
{
    /// <summary>
    /// The screen before a ride: the signed-in rider, and the checks of the route's subscription
    /// and of the trainer before the start. It takes its start message while its view is loaded.
    /// </summary>
    public abstract class PretrainingViewModelBase : SubscribedViewModelBase
    {
        protected readonly dravivioUser _user = IoC.Get<dravivioApplicationBackend>().LoggedUser;

        public PretrainingChecker PretrainingChecker { get; } = new PretrainingChecker();

        public TrainerCheckViewModel TrainerCheck { get; } = IoC.Get<TrainerCheckViewModel>();
    }
}
