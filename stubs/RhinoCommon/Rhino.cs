// Stand-in for RhinoCommon, not Rhino itself: the command line is the console, the host raises
// Idle, and installed plug-ins are two tables that start empty.
using System;
using System.Collections.Generic;

namespace Rhino
{
  public static class RhinoApp
  {
    /// <summary>Commands that installed plug-ins add, by English name.</summary>
    public static readonly Dictionary<string, Action> Commands =
      new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);

    public static event EventHandler Idle;

    public static void WriteLine(string message)
    {
      Console.WriteLine(message);
    }

    /// <summary>The host calls this when Rhino has nothing else to do.</summary>
    public static void RaiseIdle()
    {
      var idle = Idle;
      if (idle != null)
        idle(null, EventArgs.Empty);
    }

    public static bool RunScript(string script, bool echo)
    {
      if (echo)
        WriteLine(script);
      // A leading underscore only marks the English name of the command.
      var name = script.StartsWith("_") ? script.Substring(1) : script;
      Action command;
      if (!Commands.TryGetValue(name, out command))
        return false;
      command();
      return true;
    }
  }
}

namespace Rhino.PlugIns
{
  public class PlugIn
  {
    /// <summary>The path of each installed plug-in, by id.</summary>
    public static readonly Dictionary<Guid, string> Installed = new Dictionary<Guid, string>();

    public static string PathFromId(Guid pluginId)
    {
      string path;
      return Installed.TryGetValue(pluginId, out path) ? path : null;
    }
  }
}
