using System.Reflection;
using System.Threading.Tasks;
using Caliburn.Micro;
using alroVel;
using alroVel.User;
using EvriNia.Main;
using Xunit;

namespace EvriNia.Tests.Screens
{
    /// <summary>
    /// The program's services as its start registers them, with a user signed in; and the hooks
    /// that the screens' views call.
    /// </summary>
    internal static class Screens
    {
        internal static async Task<dravivioUsersManager> Start(string userName)
        {
            dravivioUsersManager users = AppServices.Register(new SimpleContainer(), new dravivioApplicationBackend());
            Assert.True(await users.SignIn(userName, "secret"));
            return users;
        }

        /// <summary>
        /// What the view's Loaded does: the view model's DoLoad.
        /// </summary>
        internal static T Load<T>(T viewModel) where T : ViewModelBase
        {
            typeof(ViewModelBase).GetMethod("DoLoad", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(viewModel, null);
            return viewModel;
        }
    }
}
