using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
  /// <summary>
  /// Opens a file (or an archive entry): as text in a text editor window when its OpenAs is
  /// "text", otherwise with the desktop's opener (an entry first extracted to a temporary file).
  /// </summary>
  public class FileOpenThisFileCommand : Command
  {
    readonly IUrl mUrl;

    public FileOpenThisFileCommand(IUrl url)
    {
      mUrl = url;
    }

    public override string Text
    {
      get { return S.Get("Open"); }
    }

    public override void Execute(CommandContext cc)
    {
      if (mUrl.OpenAs == "text")
      {
        new TextFileEditorWindow(mUrl, cc.Editor != null && cc.Editor.ReadOnly).Show(cc.Editor);
        return;
      }
      IUrl file = mUrl;
      if (mUrl.IsZipEntry)
      {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        file = new Url(folder).AddFile(mUrl.Name);
        using (Stream stream = FileSystem.Shared.OpenFile(mUrl))
          FileSystem.Shared.WriteToDisk(stream, file);
      }
      Desktop.Open(file.ToFileSystemPath());
    }
  }
}
