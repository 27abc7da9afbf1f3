// The host example: it does Grasshopper's part for each .gha named on the command line, then opens
// one canvas and lets Rhino go idle twice.
using System;
using System.Linq;
using System.Reflection;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;

namespace CanvasCaptureHost
{
  static class Program
  {
    static void Main(string[] args)
    {
      foreach (var path in args)
      {
        var types = Assembly.LoadFrom(path).GetExportedTypes().Where(type => !type.IsAbstract).ToList();
        foreach (var type in types.Where(typeof(GH_AssemblyInfo).IsAssignableFrom))
        {
          var info = (GH_AssemblyInfo)Activator.CreateInstance(type);
          var icon = info.Icon;
          Console.WriteLine("{0} {1}\n  by {2} <{3}>\n  {4}\n  icon {5}", info.Name, info.Id, info.AuthorName,
            info.AuthorContact, info.Description, icon == null ? "none" : icon.Width + "x" + icon.Height);
        }
        foreach (var type in types.Where(typeof(GH_AssemblyPriority).IsAssignableFrom))
          Console.WriteLine("PriorityLoad: {0}", ((GH_AssemblyPriority)Activator.CreateInstance(type)).PriorityLoad());
      }
      Instances.OpenCanvas();
      RhinoApp.RaiseIdle();
      RhinoApp.RaiseIdle();
    }
  }
}
