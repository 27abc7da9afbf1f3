using System;
using System.Drawing;
using System.Reflection;
using Grasshopper.Kernel;

namespace CanvasCapture
{
  public class CanvasCaptureInfo : GH_AssemblyInfo
  {
    /// <summary>
    /// Grasshopper identifies the assembly by this id, so changing it makes it a different add-on.
    /// </summary>
    public const string AssemblyGuid = "12815683-f037-8d1b-278b-d676a381077c";

    public override Guid Id
    {
      get { return new Guid(AssemblyGuid); }
    }

    public override string Name
    {
      get { return "CanvasCapture"; }
    }

    public override string AuthorName
    {
      get { return "Example Author"; }
    }

    public override string AuthorContact
    {
      get { return "author@mail.example"; }
    }

    public override string Description
    {
      get { return "Frames a region of the Grasshopper canvas and exports it as a high resolution PNG."; }
    }

    public override Bitmap Icon
    {
      get
      {
        // The resource name is the default namespace plus the file name; a missing resource gives
        // no icon instead of an exception. The stream stays open, as the bitmap reads from it for as
        // long as the bitmap lives.
        var stream = Assembly.GetExecutingAssembly()
            .GetManifestResourceStream("CanvasCapture.icon24.png");
        return stream == null ? null : new Bitmap(stream);
      }
    }
  }
}
