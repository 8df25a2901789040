namespace EvriNia.Main
{
    /// <summary>
    /// Shows an error or information text in the main window, or hides it.
    /// </summary>
    public class NotificationMessage
    {
        public enum NotificationType
        {
            Error,
            Warn,
            Info,
            Hide
        }

        public NotificationType Type { get; private set; }

        public string Text { get; private set; }

        /// <summary>
        /// The object the text is about, e.g. the view model that published it; may be null.
        /// </summary>
        public object Source { get; private set; }

        /// <summary>
        /// Shown: the text goes when the main window shows other content.
        /// Hide: only a text of the same Source is hidden.
        /// </summary>
        public bool Flag { get; private set; }

        private NotificationMessage(NotificationType type, string text, object source, bool flag)
        {
            Type = type;
            Text = text;
            Source = source;
            Flag = flag;
        }

        public static NotificationMessage Error(string text)
        {
            return Error(text, null);
        }

        public static NotificationMessage Error(string text, object source)
        {
            return Error(text, source, true);
        }

        public static NotificationMessage Error(string text, object source, bool hideOnNavigate)
        {
            return new NotificationMessage(NotificationType.Error, text, source, hideOnNavigate);
        }

        public static NotificationMessage Warn(string text, object source)
        {
            return new NotificationMessage(NotificationType.Warn, text, source, true);
        }

        public static NotificationMessage Info(string text)
        {
            return new NotificationMessage(NotificationType.Info, text, null, true);
        }

        public static NotificationMessage Hide(object source, bool onlyOfSource)
        {
            return new NotificationMessage(NotificationType.Hide, null, source, onlyOfSource);
        }
    }
}
