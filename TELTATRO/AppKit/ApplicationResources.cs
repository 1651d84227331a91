using System.Drawing;
using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit.ApplicationResources
{
  public static class Shared
  {
    public static readonly ExternalImageManager ExternalImageManager = new ExternalImageManager();
  }

  public class ExternalImageManager
  {
    /// <summary>The icon the system shows for the file, in the small size.</summary>
    public Icon LoadSystemSmallIcon(IUrl url)
    {
      string path = url.ToFileSystemPath();
      Icon icon = File.Exists(path) ? Icon.ExtractAssociatedIcon(path) : null;
      return new Icon(icon ?? SystemIcons.Application, 16, 16);
    }
  }
}
