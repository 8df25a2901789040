using System;
using System.Collections.Generic;
using EvriNia.Training;

namespace EvriNia.Routes.Training
{
    /// <summary>
    /// The windows of the rides a pre-training has opened; they close with it.
    /// </summary>
    public class RouteTrainingWindowsHolder : IDisposable
    {
        private readonly List<TrainingWindow> _windows = new List<TrainingWindow>();

        public void Add(TrainingWindow window)
        {
            _windows.Add(window);
        }

        /// <summary>
        /// Closes the windows of an earlier ride.
        /// </summary>
        public void Reset()
        {
            foreach (TrainingWindow window in _windows)
                window.Close();
            _windows.Clear();
        }

        public void Dispose()
        {
            Reset();
        }
    }
}
