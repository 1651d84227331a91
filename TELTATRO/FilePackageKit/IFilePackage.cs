using System;
using System.IO;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.FilePackageKit
{
  /// <summary>
  /// An archive file open as a package: entries are addressed by their path inside the archive.
  /// </summary>
  public interface IFilePackage
  {
    IUrl SourceUrl { get; }
    XmlNode PropertiesNode { get; }
    bool DoesFileExist(IUrl entry);
    MemoryStream MapFile(IUrl entry);
    void WriteFile(IUrl entry, Stream data);
    void DeleteFile(IUrl entry);
    void CommitChanges();
    void CloseInternal();
    void ReopenInternal();
    void Close();
  }

  public class FileSetEventArgs : EventArgs
  {
    public FileSetEventArgs(IUrl url)
    {
      Url = url;
    }

    /// <summary>The full entry url, "archive!/entry".</summary>
    public IUrl Url { get; }
  }
}
