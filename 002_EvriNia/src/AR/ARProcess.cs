/*
 * Launches the external AR executable with command-line options and tracks its lifetime. Callers
 * set the Arg properties before Start, which joins them into the process arguments. Stop asks the
 * process to close and forces it when that fails. When the process exits, it is disposed once and
 * the Exited event is raised, after which Stop does nothing.
 */
using alroVel;
using alroVel.Threading;
using log4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace EvriNia.AR
{
  public class ARProcess
  {
    private static readonly ILog log = dravivioLogger.GetLogger(MethodBase.GetCurrentMethod());

    private readonly Process process;
    private readonly ProcessStartInfo startInfo;

    /// <summary>
    /// Set when the process has exited and been disposed; Stop checks it so it never touches a
    /// disposed process.
    /// </summary>
    private AtomicBool disposed;


    /// <summary>
    /// Negative means no adapter option is passed.
    /// </summary>
    public int ArgAdapter { get; set; } = -1;
    public int ArgPort { get; set; }
    public bool ArgFullScreen { get; set; } = true;
    public bool ArgRouteTest { get; set; }
    public string ArgLogFilePath { get; set; }


    public ARProcess()
    {
      string appPath = AssemblyInfoHelper.GetPathRelativeToAssembly(Properties.SydenorIni.ARExe);
      startInfo = new ProcessStartInfo(appPath)
      {
        WindowStyle = ProcessWindowStyle.Maximized
      };

      process = new Process
      {
        StartInfo = startInfo,
        EnableRaisingEvents = true
      };
      process.Exited += Process_Exited;
    }


    public void Start()
    {
      List<string> args = new List<string>();
      if (ArgAdapter >= 0)
      {
        args.Add($"-adapter {ArgAdapter}");
      }

      // With the defaults and port 4540, the arguments read "-screen-fullscreen 1 -app-port 4540
      // -routetest 0".
      args.Add($"-screen-fullscreen {(ArgFullScreen ? "1" : "0")}");
      args.Add($"-app-port {ArgPort}");

      if (!string.IsNullOrEmpty(ArgLogFilePath))
      {
        // Double quotes are removed from the path so they cannot end the quoted argument early.
        args.Add($"-arlogfile \"{ArgLogFilePath.Replace("\"", string.Empty)}\"");
      }

      args.Add($"-routetest {(ArgRouteTest ? "1" : "0")}");

      startInfo.Arguments = string.Join(" ", args);

      if (log.IsDebugEnabled)
      {
        log.Debug($"Start: {startInfo.FileName} {startInfo.Arguments}");
      }

      Helper.StartProcessHelper.Start(process);
    }

    public void Stop()
    {
      if (disposed.Value)
      {
        return;
      }

      try
      {
        // CloseMainWindow works only work if there is a main window loaded so WaitForExit can be assured.
        if (process.CloseMainWindow() && process.WaitForExit(3000))
        {
          return;
        }

        process.Kill();
      }
      catch (Exception x)
      {
        log.Error("Stopping process failed.", x);
      }
    }

    private void Process_Exited(object sender, EventArgs e)
    {
      // GetAndSet marks the process disposed; when the flag was already set, the handler returns,
      // so disposal and the event happen once.
      if (disposed.GetAndSet(true))
      {
        return;
      }

      log.Debug("AR Unity process exited.");
      process.Dispose();
      Exited?.Invoke(this, null);
    }


    public event EventHandler Exited;
  }
}
