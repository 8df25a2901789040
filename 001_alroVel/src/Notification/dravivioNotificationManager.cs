using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using alroVel.Api;
using alroVel.IO;
using alroVel.User;

namespace alroVel.Notification
{
    /// <summary>
    /// The signed-in user's notifications from the backend. The ids of those read here are kept in
    /// the user's data folder (Notifications.json); a read mark also goes to the backend.
    /// </summary>
    public class dravivioNotificationManager
    {
        private readonly dravivioApplicationBackend backend;

        public dravivioNotificationManager(dravivioApplicationBackend backend)
        {
            this.backend = backend;
        }

        /// <summary>
        /// The notifications, newest first, with the marks of those read here; null when the
        /// backend can't say.
        /// </summary>
        public async Task<dravivioNotification[]> LoadNotifications()
        {
            dravivioApiOperationGetNotifications op = new dravivioApiOperationGetNotifications(backend.LoggedUser);
            await op.Start();
            if (op.Result == null)
                return null;
            List<int> readHere = LoadReadHere(backend.LoggedUser);
            foreach (dravivioNotification notification in op.Result)
            {
                notification.Manager = this;
                notification.IsReadLocal = readHere.Contains(notification.Id);
            }
            return op.Result.OrderByDescending(n => n.Created).ToArray();
        }

        internal void Save(dravivioNotification notification)
        {
            dravivioUser user = backend.LoggedUser;
            List<int> readHere = LoadReadHere(user);
            readHere.Remove(notification.Id);
            if (notification.IsReadLocal)
                readHere.Add(notification.Id);
            dravivioFileLoader<List<int>>.SaveJsonToFile(GetFileName(user), readHere);
            if (notification.IsReadAny)
                new dravivioApiOperationReadNotification(user, notification.Id).Start();
        }

        private static List<int> LoadReadHere(dravivioUser user)
        {
            return dravivioFileLoader<List<int>>.LoadJsonFromFile(GetFileName(user)) ?? new List<int>();
        }

        private static string GetFileName(dravivioUser user)
        {
            return user.DataDir.CreateFileName("Notifications.json");
        }
    }
}
