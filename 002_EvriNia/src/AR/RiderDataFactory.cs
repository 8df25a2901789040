/*
 * Builds the rider records sent to the AR side: one for the local user and one for a virtual
 * partner whose activity is downloaded. CreateRider copies profile and bike data and converts
 * heart-rate and power zones into colour and limit arrays. CreateVirtualRider fetches the
 * partner's activity through the activity manager taken from the IoC container and packs up to
 * four time series as samples.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using EvriNia.AR.Shared.Data;
using alroVel;
using alroVel.Activity;
using alroVel.Training.AR;
using alroVel.User;

namespace EvriNia.AR
{
  public class RiderDataFactory
  {
    private readonly dravivioActivityManager activityManager;


    public RiderDataFactory()
    {
      activityManager = IoC.Get<dravivioActivityManager>();
    }

    /// <summary>
    /// The three activity file paths come from the training user, not from the user profile.
    /// </summary>
    public AddRiderData CreateRider(dravivioTrainingARLocalUser trainingUser)
    {
      dravivioUser user = trainingUser.User;
      AddRiderData data = new AddRiderData
      {
        ID = user.Id,
        name = user.UserName,
        country = user.CountryCode,
        avatarUrl = user.AvatarURL,
        bikeWeight = user.Bike.Weight,
        weight = user.Weight,
        sex = (int) user.Gender,
        ftp = user.FTP
      };

    // Gear count and selected gear are sent only for trainers that support gearing; otherwise both
    // fields keep their defaults.
    if (user.DeviceManager.Trainer.SupportGearing)
      {
        data.bikeGearCount = user.Bike.Gears.Count;
      data.bikeGear = user.Bike.Gears.SelectedGearIndex;
      }

      data.heartRateZones = ConvertUserZones(user.GetHeartRateZones());
      data.powerZones = ConvertUserZones(user.GetPowerZones());

      data.warmupFilePath = trainingUser.WarmUpActivityFile;
      data.cooldownFilePath = trainingUser.CoolDownActivityFile;
      data.mainTrainingFilePath = trainingUser.MainActivityFile;

      return data;
    }

    /// <summary>
    /// The activity download is awaited before the samples are built, so ftp and samples always
    /// describe the same activity.
    /// </summary>
    public async System.Threading.Tasks.Task<AddVirtualRiderData> CreateVirtualRider(alroVel.Route.RouteRecords.dravivioRouteRecord virtualPartner)
    {
      AddVirtualRiderData data = new AddVirtualRiderData
      {
        ID = virtualPartner.UserID,
        name = virtualPartner.UserName,
        country = virtualPartner.UserCountryCode,
        avatarUrl = virtualPartner.UserAvatarURL,
        sex = (int) virtualPartner.UserGender
      };

      dravivioActivity act = await activityManager.DownloadVirtualPartnerActivity(virtualPartner.ActivityID);
      data.ftp = act.UserFtp;

      var samples = new List<VirtualRiderSamples>();
      // Power, heart rate, gradient and cadence are requested in this order; any attribute the
      // activity lacks is skipped, so samples can hold fewer than four entries.
      dravivioAttribute[] attributes = {dravivioAttribute.POWER, dravivioAttribute.HEART_RATE, dravivioAttribute.GRADIENT, dravivioAttribute.CADENCE};
      foreach (dravivioAttribute attrib in attributes)
      {
        VirtualRiderSamples sample = CreateVirtualRiderSamples(act.GetTimeseries(attrib));
        if (sample != null)
        {
          samples.Add(sample);
        }
      }

      data.samples = samples.ToArray();

      return data;
    }


    /// <summary>
    /// Produces two arrays indexed in parallel: colors[i] and limits[i] describe the same zone, and
    /// an empty zone list gives empty arrays.
    /// </summary>
    private static Zones ConvertUserZones(alroVel.User.dravivioUserZonesSettings userZones)
    {
      Zones zones = new Zones();

      zones.colors = new Zones.Color[userZones.Zones.Count];
      zones.limits = new double[userZones.Zones.Count];

      for (int i = 0; i < userZones.Zones.Count; i++)
      {
        zones.colors[i] = new Zones.Color();
        // Byte channels are scaled to the 0 to 1 range: 255 becomes 1.0 and 128 about 0.502. Alpha
        // is always fully opaque.
        zones.colors[i].r = userZones.Zones[i].R / 255.0f;
        zones.colors[i].g = userZones.Zones[i].G / 255.0f;
        zones.colors[i].b = userZones.Zones[i].B / 255.0f;
        zones.colors[i].a = 1.0f;

        zones.limits[i] = userZones.Zones[i].ThresholdValue;
      }

      return zones;
    }

    private static VirtualRiderSamples CreateVirtualRiderSamples(alroVel.Activity.dravivioActivityTimeseries timeseries)
    {
      // A missing time series yields null, which CreateVirtualRider uses to skip that attribute.
      if (timeseries == null)
      {
        return null;
      }

      var ret = new VirtualRiderSamples();
      ret.type = timeseries.Attribute;
      ret.data = timeseries.SerializeValues;

      return ret;
    }
  }
}
