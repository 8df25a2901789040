using System;
using System.IO;
using System.Threading.Tasks;
using alroVel;
using alroVel.Api;
using alroVel.IO;
using alroVel.Trial;
using Xunit;

namespace EvriNia.Tests.Api
{
    [Collection("Backend")]
    public class TrialTests
    {
        private class TrialProbe : dravivioTrialInfo
        {
            public bool Check() => ShouldSynchronizeSelf();
        }

        [Fact]
        public void TrialDays_DecayEveryTenMinutes_AndValidityFollowsThem()
        {
            TrialProbe trial = new TrialProbe() { RemainingDays = 14.01, LastVerification = DateTime.UtcNow.AddMinutes(-9) };
            Assert.True(trial.Check());
            Assert.Equal(14.01, trial.RemainingDays);
            Assert.True(trial.IsLong);

            trial.LastVerification = DateTime.UtcNow.AddMinutes(-144);
            trial.Check();
            Assert.Equal(13.91, trial.RemainingDays, 3);
            Assert.False(trial.IsLong);
            Assert.True(trial.IsValid);

            // A clock set back is only logged.
            trial.LastVerification = DateTime.UtcNow.AddHours(1);
            trial.Check();
            Assert.Equal(13.91, trial.RemainingDays, 3);
            Assert.True(trial.LastVerification <= DateTime.UtcNow);

            trial.LastVerification = DateTime.UtcNow.AddDays(-20);
            trial.Check();
            Assert.Equal(0, trial.RemainingDays);
            Assert.False(trial.IsValid);
        }

        [Fact]
        public void TrialXml_OfAnotherMachineOrEdited_IsRejected()
        {
            FileInfo file = dravivioApplicationBackendConfig.DataDir.CreateFileInfo("Trial.xml");
            dravivioFileLoader<dravivioTrialInfo>.SaveToFile(file, new dravivioTrialInfo("another machine") { RemainingDays = 30 });
            dravivioTrialInfoFileStorageManager storage = new dravivioTrialInfoFileStorageManager();
            storage.LoadFromStorage();
            Assert.Equal(0, storage.Trial.RemainingDays);

            storage.Trial.RemainingDays = 3;
            storage.SaveToStorage();
            storage = new dravivioTrialInfoFileStorageManager();
            storage.LoadFromStorage();
            Assert.Equal(3, storage.Trial.RemainingDays);

            File.WriteAllText(file.FullName, File.ReadAllText(file.FullName).Replace(">3<", ">300<"));
            storage = new dravivioTrialInfoFileStorageManager();
            storage.LoadFromStorage();
            Assert.Equal(0, storage.Trial.RemainingDays);
        }

        [Fact]
        public async Task ServerRefusal_LeavesNoDays_AndAVoucherErrorThrows()
        {
            TrialProbe trial = new TrialProbe() { RemainingDays = 5 };
            TaskCompletionSource<bool> saved = new TaskCompletionSource<bool>();
            trial.onSave += storable => saved.TrySetResult(true);

            Assert.True(trial.Synchronize());
            await saved.Task.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Equal(0, trial.RemainingDays);
            // Checked again only after SynchronizationPeriod.
            for (int i = 0; i < 100 && trial.Check(); i++)
                await Task.Delay(20);
            Assert.False(trial.Check());

            await Assert.ThrowsAsync<dravivioApiException>(() => trial.ApplyVoucher("FREEMONTH"));
            Assert.Equal(0, trial.RemainingDays);
        }
    }
}
