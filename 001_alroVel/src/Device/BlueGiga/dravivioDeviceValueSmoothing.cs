using System;
using System.Collections.Generic;
using System.Linq;

namespace alroVel.Device.BlueGiga
{
    /// <summary>
    /// Moving average over the last values recorded within a time window.
    /// </summary>
    public class dravivioDeviceValueSmoothing
    {
        private readonly int maxCount;
        private readonly TimeSpan window;
        private readonly Queue<KeyValuePair<DateTime, double>> values = new Queue<KeyValuePair<DateTime, double>>();

        public dravivioDeviceValueSmoothing(int maxCount, TimeSpan window)
        {
            this.maxCount = maxCount;
            this.window = window;
        }

        /// <summary>
        /// Adds the value and returns the average of at most maxCount values not older than the
        /// window.
        /// </summary>
        public double RecordValue(double value)
        {
            lock (values)
            {
                DateTime now = DateTime.Now;
                values.Enqueue(new KeyValuePair<DateTime, double>(now, value));
                while (values.Count > maxCount || now - values.Peek().Key > window)
                    values.Dequeue();
                return values.Average(v => v.Value);
            }
        }
    }
}
