using System;
using System.Collections;
using System.Collections.Generic;

namespace alroVel.Device
{
    /// <summary>
    /// A list that raises ItemAdded and ItemRemoved with the item as the sender.
    /// </summary>
    public class dravivioCollectionNotificator<T> : IEnumerable<T>
    {
        private readonly List<T> items = new List<T>();

        public event EventHandler ItemAdded;
        public event EventHandler ItemRemoved;

        public virtual void Add(T item)
        {
            items.Add(item);
            ItemAdded?.Invoke(item, EventArgs.Empty);
        }

        public virtual void Insert(int index, T item)
        {
            items.Insert(index, item);
            ItemAdded?.Invoke(item, EventArgs.Empty);
        }

        public virtual bool Remove(T item)
        {
            if (!items.Remove(item))
                return false;
            ItemRemoved?.Invoke(item, EventArgs.Empty);
            return true;
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
