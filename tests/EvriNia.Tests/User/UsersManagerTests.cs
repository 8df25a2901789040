/*
 * Checks dravivioUsersManager against the backend of the injected BackendFixture. The tests sign
 * in, resume from the kept session, sign out and check what is stored for the user. Changes the
 * fixture's Store makes to an account are what Resume later reads back.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using alroVel;
using alroVel.Api;
using alroVel.Device.Trainer;
using alroVel.User;
using EvriNia.Tests.Api;
using Xunit;

namespace EvriNia.Tests.User
{
    [Collection("Backend")]
    public class UsersManagerTests
    {
        private readonly BackendFixture fixture;

        public UsersManagerTests(BackendFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public async Task SignIn_KeepsTheSessionThatTheOperationsSend_AndStoresTheUser()
        {
            dravivioApplicationBackend backend = new dravivioApplicationBackend();
            dravivioUsersManager users = new dravivioUsersManager(backend);
            // An empty password is refused before the right one is accepted.
            Assert.False(await users.SignIn("ann", ""));
            Assert.True(await users.SignIn("ann", "secret"));

            dravivioUser ann = users.LoggedUser;
            // The manager and the backend share one user object, not copies.
            Assert.Same(ann, backend.LoggedUser);
            Assert.Equal(200, ann.FTP);
            Assert.True(ann.IsLimited);
            // With an FTP of 200, 300 W (150 %) falls in zone index 4.
            Assert.Equal(4, ann.GetPowerZones().GetZoneIndex(300));
            Assert.Equal(1, ann.GetHeartRateZones().GetZoneIndex(120));
            Assert.True(File.Exists(Path.Combine(ann.DataDir.FullName, "User.json")));

            // The stored bike wins over the backend's; the subscription comes from the backend.
            ann.Bike.Weight = 8.5f;
            ann.Bike.Save();
            Assert.Equal(8.5f, ann.DeviceManager.Environment.Bike.Weight);
            // The account stops being free on the backend, so the resumed user is no longer
            // limited.
            fixture.Store.SetFreeAccess("ann", false);
            Assert.True(await users.Resume(ann.Session));
            // Resume builds a new user object, yet the locally stored bike weight carries over to
            // it.
            Assert.NotSame(ann, users.LoggedUser);
            Assert.Equal(8.5f, users.LoggedUser.Bike.Weight);
            Assert.False(users.LoggedUser.IsLimited);

            users.SignOut();
            Assert.Null(backend.LoggedUser);
            Assert.False(await users.Resume("not a session"));
            // The operation is started directly with a session the backend doesn't know. Start
            // completes, and the refusal surfaces only through ThrowExceptionIfError.
            dravivioApiOperationGetUser refused = new dravivioApiOperationGetUser(new dravivioUser() { Session = "not a session" });
            await refused.Start();
            Assert.Throws<dravivioApiDisconnectedException>(() => refused.ThrowExceptionIfError());
        }

        [Fact]
        public async Task TrainerType_IsKeptForTheUser_WhoRidesTheSimulatorUntilItIsFound()
        {
            dravivioApplicationBackend backend = new dravivioApplicationBackend();
            dravivioUsersManager users = new dravivioUsersManager(backend);
            await users.SignIn("tess", "secret");
            Assert.Null(users.LoggedUser.TrainerType);
            // With no trainer type chosen, the device manager's trainer is the simulator (IsMock).
            Assert.True(users.LoggedUser.DeviceManager.Trainer.IsMock);

            dravivioTrainerType tacx = backend.TrainerManager.AllAvailableTrainerTypes.Single(t => t.TrainerClass == dravivioTrainerTypeClass.TACX_SMART1);
            users.LoggedUser.SelectTrainer(tacx);
            Assert.True(await users.Resume(users.LoggedUser.Session));
            // The type is matched by Id, since Resume created a new user object.
            Assert.Equal(tacx.Id, users.LoggedUser.TrainerType?.Id);
            // The scan finds no trainer here.
            Assert.True(users.LoggedUser.DeviceManager.Trainer.IsMock);
        }
    }
}
