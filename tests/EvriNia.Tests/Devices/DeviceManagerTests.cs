/*
 * Tests the device managers over the platform BLE layer without real hardware. Infos are built the
 * way a scan would build them. For scans, they are put by reflection into the private infos
 * dictionary of the hardware controller singleton. The tests cover device creation per trainer
 * class, scan filtering by trainer type, the main manager switching from the mock trainer to a
 * found one, the mock trainer's values, pedaling detection and the mapping of the older trainer
 * enum. The WinBLE collection keeps xUnit from running these in parallel with other classes that
 * share that singleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using alroVel;
using alroVel.Device;
using alroVel.Device.Command;
using alroVel.Device.Mock;
using alroVel.Device.Trainer;
using alroVel.Device.ValueReader;
using alroVel.Device.WinBLE;
using alroVel.Device.WinBLE.DeviceType;
using Xunit;

namespace EvriNia.Tests.Devices
{
    [Collection("WinBLE")]
    public class DeviceManagerTests
    {
        /// <summary>
        /// Builds a trainer type of the given class with a fixed Id of 1 and the class's name.
        /// </summary>
        private static dravivioTrainerType Type(dravivioTrainerTypeClass trainerClass)
        {
            return new dravivioTrainerType() { Id = 1, Name = trainerClass.Name, TrainerClass = trainerClass };
        }

        /// <summary>
        /// An info as the Windows scan makes it.
        /// </summary>
        private static dravivioDeviceWinBleInfo Info(string address, string name, params Guid[] services)
        {
            // The escaped literal yields two backslashes before DEV_. Each service path is the
            // address followed by the GUID text, so paths differ per service.
            dravivioDeviceWinBleInfo info = new dravivioDeviceWinBleInfo() { DeviceID = new dravivioDeviceID() { IDValue = "BTHLE\\\\DEV_" + address }, DeviceName = name, Name = name };
            foreach (Guid service in services)
                info.SupportedServices.Add(new dravivioDeviceWinBLEService() { ServiceGUID = service.ToString(), DeviceServicePath = address + service });
            return info;
        }

        [Fact]
        public void WinBleManager_CreatesTheDeviceTypeOfTheTrainerClassOncePerDevice()
        {
            using (dravivioDeviceWinBleManager manager = new dravivioDeviceWinBleManager())
            {
                // Uses the class name as both address and name, so each class gives a distinct
                // device ID.
                Func<dravivioTrainerTypeClass, Guid, dravivioDevice> create = (c, service) =>
                {
                    dravivioDeviceWinBleInfo info = Info(c.Name, c.Name, service);
                    info.RepresentedTrainerInfo = Type(c);
                    return manager.CreateDevice(info);
                };
                Assert.IsType<dravivioDeviceWinBleBkool>(create(dravivioTrainerTypeClass.BKOOL_SMART, BleApi.GUID_BKOOL_SERVICE));
                Assert.IsType<dravivioDeviceWinBleKickr>(create(dravivioTrainerTypeClass.WAHOO_SMART1, BleApi.GUID_POWER));
                Assert.IsType<dravivioDeviceWinBleTacxFECTrainer>(create(dravivioTrainerTypeClass.TACX_SMART1, BleApi.GUID_TACX_FEC));
                Assert.IsType<dravivioDeviceWinBlePowerBeam>(create(dravivioTrainerTypeClass.CYCLEOPS_HAMMERMAGNUS, BleApi.GUID_POWERBEAM));
                Assert.IsType<dravivioDeviceWinBleRemoteControl>(manager.CreateDevice(Info("000000000001", "Remote", BleApi.GUID_REMOTECONTROL)));
                Assert.IsType<dravivioDeviceWinBle>(manager.CreateDevice(Info("000000000002", "HR", BleApi.GUID_HEARTRATE)));

                // A second info with an existing ID makes CreateDevice return null rather than a
                // second device, so the count stays at six.
                Assert.Null(manager.CreateDevice(Info("000000000002", "HR", BleApi.GUID_HEARTRATE)));
                Assert.Equal(6, manager.Devices.Count());
                // Devices rejects direct adds; devices enter only through CreateDevice.
                Assert.Throws<InvalidOperationException>(() => manager.Devices.Add(new dravivioDeviceWinBle(Info("000000000003", "x"))));

                dravivioDevice remote = manager.Devices.First(d => d is dravivioDeviceWinBleRemoteControl);
                Assert.Equal(dravivioDeviceConnectionStatus.Disconnected, remote.ConnectionStatus);
                Assert.True(manager.DestroyDevice(remote));
                Assert.DoesNotContain(remote, manager.Devices);
            }
        }

        [Fact]
        public async Task WinBleManager_ScanKeepsTheDevicesThatPassTheTrainersServiceFilter()
        {
            // The Windows scan finds nothing here: its results are put in its list directly.
            Func<string, object> hw = name => typeof(dravivioDeviceWinBleHWController).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dravivioDeviceWinBleHWController.Instance);
            Dictionary<string, dravivioDeviceWinBleInfo> found = (Dictionary<string, dravivioDeviceWinBleInfo>)hw("infos");
            // Cleared first so that only these three infos are seen by the scans.
            found.Clear();
            foreach (dravivioDeviceWinBleInfo info in new[] {
                Info("00000000000A", "KICKR", BleApi.GUID_POWER, BleApi.GUID_KICKER),
                Info("00000000000B", "PowerBeam", BleApi.GUID_POWER, BleApi.GUID_POWERBEAM),
                Info("00000000000C", "Stages Power L", BleApi.GUID_DEVICE_INFO_SERVICE) })
                found.Add(info.DeviceID.IDValue, info);

            using (dravivioDeviceWinBleManager manager = new dravivioDeviceWinBleManager())
            {
                Func<dravivioTrainerTypeClass, Task<string>> scan = async c =>
                {
                    TaskCompletionSource<bool> finished = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                    dravivioDeviceManager.dravivioDeviceManagerAction done = m => finished.TrySetResult(true);
                    manager.DeviceDiscoverFinished += done;
                    // Polls every 50 ms until the controller's scanTask is null and
                    // ScanForNewDevices accepts the start, since an earlier scan may still be
                    // running.
                    while (hw("scanTask") != null || !manager.ScanForNewDevices(Type(c)))
                        await Task.Delay(50);
                    await finished.Task.WaitAsync(TimeSpan.FromSeconds(10));
                    manager.DeviceDiscoverFinished -= done;
                    // Result is the discovered names sorted, comma-joined, with =trainer on the
                    // one taken as the trainer.
                    return string.Join(",", manager.DiscoveredDevices.OrderBy(i => i.Name).Select(i => i.Name + (i.IsTrainer ? "=trainer" : "")));
                };
                // The trainer class decides both the filter and the trainer mark. For
                // CYCLEOPS_POWERBEAM and POWERMETER_GENERAL the KICKR info is dropped; only
                // WAHOO_SMART1 keeps all three. The device-info-only Stages entry is the trainer
                // for the power meter class.
                Assert.Equal("PowerBeam=trainer,Stages Power L", await scan(dravivioTrainerTypeClass.CYCLEOPS_POWERBEAM));
                Assert.Equal("KICKR=trainer,PowerBeam,Stages Power L", await scan(dravivioTrainerTypeClass.WAHOO_SMART1));
                Assert.Equal("PowerBeam,Stages Power L=trainer", await scan(dravivioTrainerTypeClass.POWERMETER_GENERAL));
            }
            // Cleared again so that later tests in the collection see none of these infos.
            found.Clear();
        }

        [Fact]
        public void MainManager_RidesOnTheSelectedTrainerOnceTheScanFindsIt_ElseOnTheSimulator()
        {
            Dictionary<string, dravivioDeviceWinBleInfo> found = (Dictionary<string, dravivioDeviceWinBleInfo>)typeof(dravivioDeviceWinBleHWController)
                .GetField("infos", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dravivioDeviceWinBleHWController.Instance);
            dravivioDeviceWinBleInfo kickr = Info("00000000000D", "KICKR", BleApi.GUID_POWER, BleApi.GUID_KICKER);
            found.Add(kickr.DeviceID.IDValue, kickr);
            dravivioTrainerType wahoo = Type(dravivioTrainerTypeClass.WAHOO_SMART1);
            using (dravivioDeviceMainManager devices = new dravivioDeviceMainManager())
            {
                // The mock stays the trainer until the scan finds the KICKR; SpinUntil allows up
                // to ten seconds for the switch.
                devices.SelectTrainer(wahoo);
                Assert.True(devices.Trainer.IsMock);
                Assert.True(SpinWait.SpinUntil(() => devices.Trainer.TrainerType == wahoo, 10000));
                Assert.IsType<dravivioDeviceWinBleKickr>(devices.Trainer.ResistanceControllerDevice);
                // Selecting null falls back to the mock. Re-selecting wahoo gives the Kickr device
                // without waiting again, as the next assert shows.
                devices.SelectTrainer(null);
                Assert.True(devices.Trainer.IsMock);
                devices.SelectTrainer(wahoo);
                Assert.IsType<dravivioDeviceWinBleKickr>(devices.Trainer.ResistanceControllerDevice);
            }
            // Removed from the shared dictionary so that the KICKR does not appear in other tests'
            // scans.
            found.Remove(kickr.DeviceID.IDValue);
        }

        [Fact]
        public void MockTrainer_YieldsTheTargetPowerOrTheRidersPowerAtTheSlope()
        {
            using (dravivioDeviceMainManager devices = new dravivioDeviceMainManager())
            using (dravivioDeviceIndoorValuesReader reader = new dravivioDeviceIndoorValuesReader(devices, devices.Trainer))
            {
                Assert.True(devices.Trainer.IsMock);
                // Single throws unless exactly one mock info is among the devices.
                dravivioDeviceMockInfo mock = devices.Devices.Select(d => d.DeviceInfo).OfType<dravivioDeviceMockInfo>().Single();

                // In the default mode the target power is what the reader reports, and 200 gives a
                // flat speed between 8.5 and 9.5.
                devices.Trainer.SetPower(200);
                Assert.Equal(200, reader.GetCurrentValueByAttribute(dravivioAttribute.Power).Value);
                double flat = reader.GetCurrentValueByAttribute(dravivioAttribute.Speed).Value;
                Assert.InRange(flat, 8.5, 9.5);

                // In slope mode the power set on the mock info counts, not the 300 target: 200 at
                // slope 5 gives a speed between 3 and 5 and cadence 85.
                mock.Power = 200;
                devices.Trainer.SetSelectedResistanceMode(dravivioDeviceTrainerControlMode.SlopeControl);
                devices.Trainer.SetSlope(5f);
                devices.Trainer.SetPower(300);
                Assert.Equal(200, reader.GetCurrentValueByAttribute(dravivioAttribute.Power).Value);
                Assert.InRange(reader.GetCurrentValueByAttribute(dravivioAttribute.Speed).Value, 3, 5);
                Assert.Equal(85, reader.GetCurrentValueByAttribute(dravivioAttribute.Cadence).Value);
            }
        }

        [Fact]
        public void PedalingChecker_StartsAtOnceAndStopsAfterThreeSecondsOfTrainingTime()
        {
            dravivioPedalingChangeChecker checker = new dravivioPedalingChangeChecker();
            // The first CheckPedaling reports a start and a repeat reports no change as null.
            // CheckNotPedaling takes training time: 10 and 12.5 return null, and 13 reports the
            // stop three seconds after 10.
            Assert.True(checker.CheckPedaling(DateTime.Now).IsPedaling);
            Assert.Null(checker.CheckPedaling(DateTime.Now));
            Assert.Null(checker.CheckNotPedaling(10));
            Assert.Null(checker.CheckNotPedaling(12.5));
            Assert.False(checker.CheckNotPedaling(13).IsPedaling);
        }

        [Fact]
        public void Converter_MapsTheOlderTrainerListToTheCatalog()
        {
            // Maps CycleOps_Magneto to catalog Id 50 and PowerBeamPro to CYCLEOPS_POWERBEAM;
            // PowerMeter and Mock have no catalog entry and give null.
            dravivioDeviceTrainerTypeConverter converter = new dravivioDeviceTrainerTypeConverter(new dravivioTrainerManager().AllAvailableTrainerTypes.ToArray());
            Assert.Equal(50, converter.Convert(dravivioDeviceTrainerType.CycleOps_Magneto).Id);
            Assert.Equal(dravivioTrainerTypeClass.CYCLEOPS_POWERBEAM, converter.Convert(dravivioDeviceTrainerType.PowerBeamPro).TrainerClass);
            Assert.Null(converter.Convert(dravivioDeviceTrainerType.PowerMeter));
            Assert.Null(converter.Convert(dravivioDeviceTrainerType.Mock));
            // Each listed class must have at least one entry in the catalog, read from a fresh
            // trainer manager per check.
            Assert.All(new[] { dravivioTrainerTypeClass.TACX_SMART1, dravivioTrainerTypeClass.KINETIC_SMART, dravivioTrainerTypeClass.ELITE_SMART1, dravivioTrainerTypeClass.ELITE_POWER1, dravivioTrainerTypeClass.POWERMETER_GENERAL },
                c => Assert.Contains(new dravivioTrainerManager().AllAvailableTrainerTypes, t => t.TrainerClass == c));
        }
    }
}
