// Stand-in for Grasshopper, not Grasshopper itself: the types an add-on derives from, and a canvas
// that the host opens.
using System;
using System.Drawing;
using Grasshopper.GUI.Canvas;

namespace Grasshopper
{
  public static class Instances
  {
    public static event Action<GH_Canvas> CanvasCreated;

    /// <summary>The host opens a canvas, which raises CanvasCreated.</summary>
    public static void OpenCanvas()
    {
      var created = CanvasCreated;
      if (created != null)
        created(new GH_Canvas());
    }
  }
}

namespace Grasshopper.GUI.Canvas
{
  public class GH_Canvas
  {
  }
}

namespace Grasshopper.Kernel
{
  public enum GH_LoadingInstruction
  {
    Proceed
  }

  public abstract class GH_AssemblyInfo
  {
    public abstract Guid Id { get; }
    public abstract string Name { get; }
    public abstract string AuthorName { get; }
    public abstract string AuthorContact { get; }
    public abstract string Description { get; }
    public abstract Bitmap Icon { get; }
  }

  public abstract class GH_AssemblyPriority
  {
    public abstract GH_LoadingInstruction PriorityLoad();
  }
}
