/*
 * Loads the built loader assembly from the test output folder and checks it three ways. It reads
 * its identity, runs the host executable in a separate process on a versioned folder layout in
 * temp to check the version report and which folders get deleted, and runs its priority hook
 * in-process with the console redirected to check when the command fires. RhinoApp.Commands and
 * PlugIn.Installed are static tables, so each case clears them before use.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Grasshopper;
using Grasshopper.Kernel;
using Rhino;
using Rhino.PlugIns;
using Xunit;

public class LoaderTests
{
  static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;
  static readonly Assembly Gha = Assembly.LoadFrom(Path.Combine(Here, "CanvasCaptureLoader.gha"));

  /// <summary>
  /// Looks up the type "CanvasCapture." plus name in the loaded assembly and builds it with its
  /// parameterless constructor.
  /// </summary>
  static T Create<T>(string name)
  {
    return (T)Activator.CreateInstance(Gha.GetType("CanvasCapture." + name));
  }

  [Fact]
  public void IdentityHasIdAndEmbeddedIcon()
  {
    var info = Create<GH_AssemblyInfo>("CanvasCaptureInfo");
    Assert.Equal(new Guid("12815683-f037-8d1b-278b-d676a381077c"), info.Id);
    Assert.Equal(new Size(24, 24), info.Icon.Size);
  }

  // Lays out <parent>/1.2.0 with the loader beside older, newer and unversioned folders, and runs
  // the host example on it in a process of its own.
  static string RunHost(string root, string parent)
  {
    var dir = Path.Combine(root, parent);
    foreach (var sibling in new[] { "1.0.0", "1.1.0", "1.2.0", "1.3.0", "notes" })
      Directory.CreateDirectory(Path.Combine(dir, sibling));
    // Only 1.1.0 gets a file, an empty one, so the old folders asserted as removed are one empty
    // and one not.
    File.WriteAllText(Path.Combine(dir, "1.1.0", "CanvasCaptureLoader.gha"), "");
    var gha = Path.Combine(dir, "1.2.0", "CanvasCaptureLoader.gha");
    File.Copy(Gha.Location, gha);
    var host = Path.Combine(Here, "CanvasCaptureHost.exe");
    // The host receives the copy in 1.2.0, so that folder is where the loader runs from.
    using (var run = Process.Start(new ProcessStartInfo("mono", string.Format("\"{0}\" \"{1}\"", host, gha))
             { UseShellExecute = false, RedirectStandardOutput = true }))
    {
      // Reading all output before WaitForExit keeps the child from blocking on a full pipe.
      var output = run.StandardOutput.ReadToEnd();
      run.WaitForExit();
      Assert.Equal(0, run.ExitCode);
      return output;
    }
  }

  [Fact]
  public void LoadReportsItselfAndRemovesOnlyOlderVersions()
  {
    var root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    try
    {
      var output = RunHost(root, "canvascapture");
      var dir = Path.Combine(root, "canvascapture");
      Assert.Contains("Canvas Capture: loader 1.0.0 loaded from " + Path.Combine(dir, "1.2.0"), output);
      var first = output.IndexOf("removed old version 1.0.0", StringComparison.Ordinal);
      // If the 1.1.0 line is missing its index is -1, so the range fails, as it does when 1.0.0 is
      // missing or comes later.
      Assert.InRange(first, 0, output.IndexOf("removed old version 1.1.0", StringComparison.Ordinal));
      Assert.Contains("version 1.3.0 is also installed", output);
      Assert.Contains("PriorityLoad: Proceed", output);
      // Newer 1.3.0 and the unversioned notes folder stay.
      Assert.Equal(new[] { "1.2.0", "1.3.0", "notes" },
        Directory.GetDirectories(dir).Select(Path.GetFileName).OrderBy(name => name));

      // Outside a canvascapture folder every sibling stays.
      output = RunHost(root, "elsewhere");
      Assert.DoesNotContain("version 1.", output);
      Assert.Equal(5, Directory.GetDirectories(Path.Combine(root, "elsewhere")).Length);
    }
    finally
    {
      Directory.Delete(root, true);
    }
  }

  [Theory]
  [InlineData(true)]
  [InlineData(false)]
  public void CommandRunsOnceAtFirstIdleAfterCanvas(bool installed)
  {
    var runs = 0;
    RhinoApp.Commands.Clear();
    PlugIn.Installed.Clear();
    if (installed)
    {
      RhinoApp.Commands["CanvasCapture"] = () => runs++;
      PlugIn.Installed[new Guid("2c15a801-829c-4f41-958f-aa5bd4d28c4d")] = "/plugins/CanvasCapture.rhp";
    }
    // RhinoApp.WriteLine goes to Console, so swapping Console.Out captures the loader's messages.
    var console = Console.Out;
    var output = new StringWriter();
    Console.SetOut(output);
    try
    {
      Assert.Equal(GH_LoadingInstruction.Proceed, Create<GH_AssemblyPriority>("CanvasCaptureLoader").PriorityLoad());
      // An Idle before any canvas exists must not run anything.
      RhinoApp.RaiseIdle();
      Assert.DoesNotContain("CanvasCapture command", output.ToString());
      Instances.OpenCanvas();
      // Two canvases and two idles follow, yet the checks below expect exactly one run.
      Instances.OpenCanvas();
      RhinoApp.RaiseIdle();
      RhinoApp.RaiseIdle();
    }
    finally
    {
      Console.SetOut(console);
    }
    if (installed)
    {
      Assert.Equal(1, runs);
      Assert.Contains("running the CanvasCapture command from /plugins/CanvasCapture.rhp", output.ToString());
    }
    else
    {
      Assert.Contains("the CanvasCapture plugin is not registered with Rhino", output.ToString());
      // With Commands empty RunScript returns false, and the refusal must be printed only once.
      Assert.Single(output.ToString().Split('\n'), line => line.Contains("Rhino refused to run the CanvasCapture command"));
    }
  }
}
