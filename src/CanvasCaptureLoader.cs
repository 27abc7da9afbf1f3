using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Rhino;
using Rhino.PlugIns;

namespace CanvasCapture
{
  /// <summary>
  /// Runs the plugin for people who only installed Canvas Capture.dll by hand.
  /// </summary>
  public class CanvasCaptureLoader : GH_AssemblyPriority
  {
    const string PlugInId = "2c15a801-829c-4f41-958f-aa5bd4d28c4d";

    public override GH_LoadingInstruction PriorityLoad()
    {
      try
      {
        var here = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        Say("loader {0} loaded from {1}", OwnVersion(), here);
        RemoveOldVersions(here);
      }
      catch (Exception ex)
      {
        Say("loader could not check its install: {0}", ex.Message);
      }

      // Nothing here is fit to do while Grasshopper is still loading its own assemblies, so the
      // plugin is started the first time there is an idle moment.
      Instances.CanvasCreated += OnCanvasCreated;
      return GH_LoadingInstruction.Proceed;
    }

    static void Say(string format, params object[] args)
    {
      RhinoApp.WriteLine("Canvas Capture: " + string.Format(format, args));
    }

    static string OwnVersion()
    {
      var info = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
      return string.Format("{0}.{1}.{2}", info.FileMajorPart, info.FileMinorPart, info.FileBuildPart);
    }

    // The per user folders under Components\canvascapture are named after the plugin version, and
    // every one of them is scanned, so two leftover versions hand Grasshopper two files that look
    // exactly alike.
    static Version VersionOf(string folderName)
    {
      Version version;
      // A name with no dot, such as "1", is never read as a version, so only dotted folder names
      // like "1.2.0" count as installs.
      return folderName.Contains(".") && Version.TryParse(folderName, out version) ? version : null;
    }

    static void RemoveOldVersions(string here)
    {
      var parent = Path.GetDirectoryName(here);
      var own = VersionOf(Path.GetFileName(here));
      // Cleanup only happens when this assembly sits in a version folder inside a "canvascapture"
      // folder, so a hand copied dll elsewhere never deletes its siblings.
      if (own == null || parent == null
          || !string.Equals(Path.GetFileName(parent), "canvascapture", StringComparison.OrdinalIgnoreCase))
      {
        return;
      }

      var others = new List<KeyValuePair<Version, string>>();
      foreach (var folder in Directory.GetDirectories(parent))
      {
        var version = VersionOf(Path.GetFileName(folder));
        if (version != null && version != own)
          others.Add(new KeyValuePair<Version, string>(version, folder));
      }

      // Oldest first, so each result is reported in version order; newer versions are only
      // reported and kept, never removed.
      foreach (var other in others.OrderBy(pair => pair.Key))
      {
        var name = Path.GetFileName(other.Value);
        if (other.Key > own)
        {
          Say("version {0} is also installed, restart Rhino to use it", name);
          continue;
        }
        try
        {
          Directory.Delete(other.Value, true);
          Say("removed old version {0}, it is what made Grasshopper warn about two files with the same name", name);
          continue;
        }
        catch (Exception)
        {
        }

        // The old folder could not be deleted, so its loader is disabled instead.
        try
        {
          // Renaming the loader keeps Grasshopper from loading that copy even while its files are
          // locked.
          var gha = Path.Combine(other.Value, "CanvasCaptureLoader.gha");
          if (File.Exists(gha))
            File.Move(gha, gha + ".old");
          Say("could not delete old version {0} yet, it is disabled and goes on the next start", name);
        }
        catch (Exception)
        {
          Say("old version {0} could not be removed. Close Rhino and delete {1}", name, other.Value);
        }
      }
    }

    static void OnCanvasCreated(GH_Canvas canvas)
    {
      // Unsubscribing at once means a second canvas never queues another run.
      Instances.CanvasCreated -= OnCanvasCreated;
      RhinoApp.Idle += RunOnce;
    }

    // The command is run directly, which starts the plugin.
    static void RunOnce(object sender, EventArgs e)
    {
      // Idle fires repeatedly, so the handler detaches before doing anything to run exactly once.
      RhinoApp.Idle -= RunOnce;

      string loaded = null;
      try
      {
        // The lookup is only for the message; the command below runs whether or not the plugin is
        // found.
        loaded = PlugIn.PathFromId(new Guid(PlugInId));
      }
      catch (Exception)
      {
        // A failed lookup is treated the same as null.
        loaded = null;
      }

      if (string.IsNullOrEmpty(loaded))
        Say("the CanvasCapture plugin is not registered with Rhino");
      else
        Say("running the CanvasCapture command from {0}", loaded);

      // The false argument keeps the script from being echoed to the command line.
      if (!RhinoApp.RunScript("_CanvasCapture", false))
        Say("Rhino refused to run the CanvasCapture command");
    }
  }
}
