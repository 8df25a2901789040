/*
 * Converts a route and its split results into the records sent to the AR side. CreateRouteData
 * fills the route's name and slopes, picks a local or streamed video when one is selected, and
 * maps geometry and video points. A local file is used only if it is allowed, downloaded and not
 * outdated for optical flow. CreateRouteSplitsData maps each split and its per-user results,
 * turning times into seconds.
 */
using System.Linq;
using Caliburn.Micro;
using alroVel;
using EvriNia.AR.Shared.Data;
using EvriNia.Routes;
using alroVel.AR;
using alroVel.Route;
using alroVel.Route.RoutePoint;
using alroVel.Route.RouteVideo;
using alroVel.Route.SplitResult;
using log4net;
using System.Reflection;

namespace EvriNia.AR
{
  public class RouteDataFactory
  {
    private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

    private readonly dravivioRouteVideoManager videoManager;
    private readonly dravivioARDataManager arDataManager;


    public RouteDataFactory()
    {
      videoManager = IoC.Get<dravivioRouteVideoManager>();
      arDataManager = IoC.Get<dravivioARDataManager>();
    }


    /// <summary>
    /// When no video type is selected, videoUrl and useOpticalFlow keep their defaults, but points
    /// and the asset path are still filled.
    /// </summary>
    public SetRouteData CreateRouteData(dravivioRoute route, VideoTypeSelection videoTypeSelection, bool race)
    {
    SetRouteData data = new SetRouteData();
      data.race = race;
      data.routeID = route.Id;
    data.routeName = route.OverView.Name;
    data.maxSlope = route.OverView.MaxSlope;
    data.avgSlope = route.OverView.AverageSlope;

      dravivioRouteOverview routeOverview = route.OverView;
      if (videoTypeSelection.IsSelected())
      {
        dravivioRouteVideo localVideo = videoManager.GetVideoInfoForRoute(routeOverview);
        // The remote overview is built even when the local file ends up being used, because its
        // IsAR flag decides both the outdated-file check and useOpticalFlow.
        dravivioRouteVideoOverview remoteVideo = routeOverview.CreateVideoOverview(videoTypeSelection.IsHd(), RouteService.ShouldUseARVideoForRoute(route.OverView));

        bool useLocal = videoTypeSelection.IsLocal();
        // Each check can only turn local playback off, and each logs why; any failure falls back
        // to the remote URL.
        if (useLocal && routeOverview.VideoStreamRequired)
        {
          useLocal = false;
          log.Error("Local video selected, but route VideoStreamRequired.");
        }
        if (useLocal && (localVideo == null || !localVideo.IsDownloaded))
        {
          useLocal = false;
          log.Error("Local video selected, but video not downloaded yet.");
        }
        // A downloaded file without AR data is rejected when the remote version has it, so the
        // viewer does not get a file that lacks optical flow data.
        if (useLocal && localVideo != null && !localVideo.IsAR && remoteVideo.IsAR)
        {
          useLocal = false;
          log.Error("Local video selected, but old version without optical flow");
        }

        if (useLocal)
        {
          data.videoUrl = localVideo.LocalFilePath;
        }
        else
        {
          data.videoUrl = remoteVideo.VideoURL;
        }

        // Taken from the remote overview whichever source is used; the outdated-file check ensures
        // a local file in use is not older than a remote AR version.
        data.useOpticalFlow = remoteVideo.IsAR;
      }
      
    data.routeAssetFilePath = arDataManager.GetARFile(routeOverview);

      // Geometry and video points keep the route's order, since they are mapped one to one.
      data.points = route.GeometryPoints.Select(p => CreateRoutePoint(p)).ToArray();
      data.videoPoints = route.VideoPoints.Select(p => CreateVideoPoint(p)).ToArray();

      return data;
    }

    public RouteSplitsData CreateRouteSplitsData(dravivioRoute route)
    {
      return new RouteSplitsData
      {
        splits = route.Splits.Select(s => CreateSplitResult(s)).ToArray()
      };
    }

    private static EvriNia.AR.Shared.Data.RoutePoint CreateRoutePoint(dravivioRouteGeometryPoint p)
    {
      return new EvriNia.AR.Shared.Data.RoutePoint
      {
        altitude = p.Altitude,
        distance = p.Distance,
        latitude = p.Latitude,
        longitude = p.Longitude
      };
    }

    private static EvriNia.AR.Shared.Data.VideoPoint CreateVideoPoint(dravivioRouteVideoPoint p)
    {
      return new EvriNia.AR.Shared.Data.VideoPoint
      {
        distance = p.Distance,
        time = p.VideoTime
      };
    }

    private static EvriNia.AR.Shared.Data.SplitResult CreateSplitResult(dravivioRouteSplitResult s)
    {
      return new EvriNia.AR.Shared.Data.SplitResult
      {
        name = s.SplitName,
        distance = s.Distance,
        results = s.UserResults.Select(r => CreateUserSplitResult(r)).ToArray()
      };
    }

    private static EvriNia.AR.Shared.Data.UserSplitResult CreateUserSplitResult(dravivioUserSplitResult s)
    {
      return new EvriNia.AR.Shared.Data.UserSplitResult
      {
        userId = s.UserId,
        name = s.UserName,
        country = s.UserCountryCode,
        avatarUrl = s.UserAvatarURL,
        time = s.TimeMs / 1000.0,
        position = s.Position
      };
    }
  }
}
