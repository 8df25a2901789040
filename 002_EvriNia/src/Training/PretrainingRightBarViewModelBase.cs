using EvriNia.Main;

namespace EvriNia.Training
{
    /// <summary>
    /// The right bar of a pre-training screen, with the messenger its start publishes on.
    /// </summary>
    public abstract class PretrainingRightBarViewModelBase : ViewModelBase
    {
    }
}
