using System;
using System.ComponentModel;
using Newtonsoft.Json;

namespace alroVel.Notification
{
    /// <summary>
    /// A message the backend keeps for the user, with its read marks: read on any computer (as the
    /// backend knows it) and read here.
    /// </summary>
    public class dravivioNotification : INotifyPropertyChanged
    {
        private bool isReadAny;
        private bool isReadLocal;

        public event PropertyChangedEventHandler PropertyChanged;

        public int Id { get; set; }
        public dravivioNotificationType Type { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// The id of what the notification names, e.g. a route's.
        /// </summary>
        public string Value { get; set; }

        public string WebUrl { get; set; }

        /// <summary>
        /// Null: the type's icon is shown.
        /// </summary>
        public string LogoUrl { get; set; }

        /// <summary>
        /// Local time.
        /// </summary>
        public DateTime Created { get; set; }

        [JsonProperty("read")]
        public bool IsReadAny
        {
            get { return isReadAny; }
            set
            {
                isReadAny = value;
                OnPropertyChanged("IsReadAny");
            }
        }

        /// <summary>
        /// Read on this computer (and so read anywhere); Save keeps it.
        /// </summary>
        [JsonIgnore]
        public bool IsReadLocal
        {
            get { return isReadLocal; }
            set
            {
                isReadLocal = value;
                OnPropertyChanged("IsReadLocal");
                if (value)
                    IsReadAny = true;
            }
        }

        /// <summary>
        /// The manager that loaded it.
        /// </summary>
        internal dravivioNotificationManager Manager { get; set; }

        /// <summary>
        /// Keeps the read mark here and sends it to the backend.
        /// </summary>
        public void Save()
        {
            Manager?.Save(this);
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
