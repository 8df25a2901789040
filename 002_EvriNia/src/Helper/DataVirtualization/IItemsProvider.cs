using System.Collections.Generic;
using System.Threading.Tasks;

namespace EvriNia.Helper.DataVirtualization
{
    /// <summary>
    /// Gives the items of a list a page at a time.
    /// </summary>
    public interface IItemsProvider<T>
    {
        /// <summary>
        /// The items from offset on, at most count; null where there are none to give.
        /// </summary>
        Task<IList<T>> FetchRange(int offset, int count);
    }
}
