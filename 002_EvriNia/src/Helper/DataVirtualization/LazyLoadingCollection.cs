using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace EvriNia.Helper.DataVirtualization
{
    /// <summary>
    /// A list that loads its items from a provider page after page, from the first page until a
    /// page comes short; the list shows the items as they come.
    /// </summary>
    public class LazyLoadingCollection<T> : ObservableCollection<T>
    {
        private readonly IItemsProvider<T> _provider;
        private readonly int _pageSize;
        private readonly TimeSpan? _pageTimeout;

        /// <summary>
        /// A page that takes longer than pageTimeout ends the loading; null: pages take their time.
        /// </summary>
        public LazyLoadingCollection(IItemsProvider<T> provider, int pageSize, TimeSpan? pageTimeout)
        {
            _provider = provider;
            _pageSize = pageSize;
            _pageTimeout = pageTimeout;
        }

        public bool IsLoading { get; private set; }

        public event EventHandler LoadingFinished;

        /// <summary>
        /// Loads the items again from the first page.
        /// </summary>
        public async void StartLoading()
        {
            IsLoading = true;
            Clear();
            IList<T> page;
            do
            {
                Task<IList<T>> fetch = _provider.FetchRange(Count, _pageSize);
                if (_pageTimeout != null && await Task.WhenAny(fetch, Task.Delay(_pageTimeout.Value)) != fetch)
                    break;
                page = await fetch;
                foreach (T item in page ?? new T[0])
                    Add(item);
            }
            while (page != null && page.Count == _pageSize);
            IsLoading = false;
            LoadingFinished?.Invoke(this, EventArgs.Empty);
        }
    }
}
