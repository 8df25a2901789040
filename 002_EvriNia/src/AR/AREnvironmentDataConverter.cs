/*
 * Converts between the app's ride settings and user data and the EnvironmentData record exchanged
 * with the AR side. GetData gathers RideSettings, the user's unit system and language, the AR
 * server address and simulator power into one object. SetData writes the editable fields back,
 * saves the settings, and passes the simulator power to every mock trainer device. The user's bike
 * is saved only when that power actually changed.
 */
using Caliburn.Micro;
using alroVel;
using alroVel.AR;
using alroVel.Device;
using alroVel.Device.Mock;
using alroVel.User;
using EvriNia.AR.Shared.Data;
using EvriNia.Properties;
using EvriNia.Routes;
using EvriNia.Settings;
using EvriNia.Helper;
using System.Linq;

namespace EvriNia.AR
{
  public class AREnvironmentDataConverter
  {
    private readonly dravivioUser mainUser;
    private readonly dravivioARDataManager arDataManager;
    /// <summary>
    /// Device infos of the user's mock devices, captured once in the constructor; may be empty when
    /// no mock device exists.
    /// </summary>
    private dravivioDeviceMockInfo[] mockTrainerInfo;
    /// <summary>
    /// Set by the MockPower setter when it changed device power; SetData clears it after saving the
    /// bike.
    /// </summary>
    private bool saveBike;


    /// <summary>
    /// Returns -2 when there are no mock devices and -1 for any negative power, so the AR side can
    /// tell "no simulator" from "simulator with no power".
    /// </summary>
    private int MockPower
    {
      get
      {
        if (mockTrainerInfo.Length == 0)
        {
          return -2;
        }

        int mockPower = mockTrainerInfo[0].Power;
        return mockPower < 0 ? -1 : mockPower;
      }
      set
      {
        // Every negative input is treated alike: for example, -5 becomes -1.
        if (value < 0)
        {
          value = -1;
        }

        // Only the first device is compared; if it already holds the value, nothing is written and
        // no bike save is requested.
        if (mockTrainerInfo.Length == 0 || mockTrainerInfo[0].Power == value)
        {
          return;
        }

        foreach (dravivioDeviceMockInfo t in mockTrainerInfo)
        {
          t.Power = value;
        }

        saveBike = true;
      }
    }


    public AREnvironmentDataConverter(dravivioUser user)
    {
      mainUser = user;
      arDataManager = IoC.Get<dravivioARDataManager>();

      dravivioDevice[] devices = user.DeviceManager.Devices;
      // Keeps only devices whose DeviceInfo is a mock info; real devices are filtered out by
      // OfType.
      mockTrainerInfo = devices.Select(x => x.DeviceInfo).OfType<dravivioDeviceMockInfo>().ToArray();
    }


    public EnvironmentData GetData()
    {
      RideSettings settings = RideSettings.Default;

      return new EnvironmentData
      {
        unitSystem = (int) mainUser.UnitSystem,
        language = CultureHelper.CurrentSupportedLang,
        mapType = settings.ARMapType,
        cameraDistance = settings.ARCameraDistance,
        mapCameraDistance = settings.ARMapCameraDistance,
        mapCameraAngle = settings.ARMapCameraAngle,
        mapTerrain = settings.ARMapTerrain,
        mpServer = arDataManager.GetMPServer(),
        graphicsQualityLevel = settings.ARGraphicsQuality,
        videoSmooth = settings.ARVideoSmooth,
        autoPause = settings.AutoPause,
        altitudeDetail = settings.DetailAltitudeChart,
        autoLoop = settings.EnableTrainingLoop,
        warmUp = settings.WarmUp,
        coolDown = settings.CoolDown,
        secondaryView = settings.ShowSecondaryView,
        multiRideStream = settings.EnableMultiRideStream,
        appVersion = AboutViewModel.VersionToHuman(alroVel.AssemblyInfoHelper.GetInformationalVersion()),
        simulatorPower = MockPower,
        saveActivity = !mainUser.DeviceManager.Trainer.IsMock
      };
    }

    /// <summary>
    /// Copies only the fields the AR side may edit; unit system, language, server and version flow
    /// out through GetData but are never read back here.
    /// </summary>
    public void SetData(EnvironmentData data)
    {
      RideSettings settings = RideSettings.Default;

      settings.ARMapType = data.mapType;
      settings.ARCameraDistance = data.cameraDistance;
      settings.ARMapCameraDistance = data.mapCameraDistance;
      settings.ARMapCameraAngle = data.mapCameraAngle;
      settings.ARMapTerrain = data.mapTerrain;
      settings.ARGraphicsQuality = data.graphicsQualityLevel;
      settings.ARVideoSmooth = data.videoSmooth;
      settings.AutoPause = data.autoPause;
      settings.DetailAltitudeChart = data.altitudeDetail;
      settings.EnableTrainingLoop = data.autoLoop;
      settings.WarmUp = data.warmUp;
      settings.CoolDown = data.coolDown;
      settings.ShowSecondaryView = data.secondaryView;
      settings.SaveQuietly();

      // Must run before the saveBike check, because the setter is what sets the flag.
      MockPower = data.simulatorPower;

      if (saveBike)
      {
        saveBike = false;
        mainUser.Bike.Save();
      }
    }
  }
}
