using System;
using System.Collections.Generic;
using System.Management;

namespace alroVel.ComponentModel
{
    /// <summary>
    /// Runs WMI queries and disposes every searcher, collection and object they produced when it
    /// is disposed itself.
    /// </summary>
    public class ManagementObjectDisposer : IDisposable
    {
        private readonly List<IDisposable> disposables = new List<IDisposable>();

        /// <summary>
        /// The objects the WQL query finds, read lazily.
        /// </summary>
        public IEnumerable<ManagementBaseObject> Search(string wql)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(wql);
            disposables.Add(searcher);
            ManagementObjectCollection results = searcher.Get();
            disposables.Add(results);
            foreach (ManagementBaseObject obj in results)
            {
                disposables.Add(obj);
                yield return obj;
            }
        }

        public void Dispose()
        {
            foreach (IDisposable d in disposables)
                d.Dispose();
            disposables.Clear();
        }
    }
}
