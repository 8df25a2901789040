using System;
using Caliburn.Micro;

namespace EvriNia.Training.CurrentDataPanel
{
    /// <summary>
    /// The times of the lap ridden now and of the lap before it.
    /// </summary>
    public class CurrentPreviousLapViewModel : PropertyChangedBase
    {
        private TimeSpan _current;
        private TimeSpan _previous;

        public TimeSpan Current
        {
            get { return _current; }
            set
            {
                _current = value;
                NotifyOfPropertyChange("Current");
            }
        }

        public TimeSpan Previous
        {
            get { return _previous; }
            set
            {
                _previous = value;
                NotifyOfPropertyChange("Previous");
            }
        }
    }
}
