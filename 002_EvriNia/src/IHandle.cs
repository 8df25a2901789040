using System.Threading;
using System.Threading.Tasks;

namespace EvriNia
{
    /// <summary>
    /// Handler of a published message, in the synchronous form the view models are written in;
    /// Caliburn.Micro's event aggregator calls it through HandleAsync.
    /// </summary>
    public interface IHandle<TMessage> : Caliburn.Micro.IHandle<TMessage>
    {
        void Handle(TMessage message);

        Task Caliburn.Micro.IHandle<TMessage>.HandleAsync(TMessage message, CancellationToken cancellationToken)
        {
            Handle(message);
            return Task.CompletedTask;
        }
    }
}
