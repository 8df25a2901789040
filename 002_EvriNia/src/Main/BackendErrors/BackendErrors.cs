using alroVel;

namespace EvriNia.Main.BackendErrors
{
    public static class BackendErrors
    {
        /// <summary>
        /// The program's text of what failed, with the backend's reason where it gave one.
        /// </summary>
        public static string Translate(alroVelException exception, string text)
        {
            return string.IsNullOrEmpty(exception.Message) ? text : text + " - " + exception.Message;
        }
    }
}
