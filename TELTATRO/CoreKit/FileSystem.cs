/*
 * Sends reads, writes and deletes either to disk or, for an "archive!/entry" url, to the open
 * package of that archive, found in a static registry that OpenPackage fills and Unregister
 * empties. Entry writes and deletes raise FileSet on Shared; disk ones raise nothing. MapFile
 * builds on OpenFile to give an in-memory copy, which the undoable changes keep as snapshots.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using TELTATRO.EpubKit;
using TELTATRO.FilePackageKit;

namespace TELTATRO.CoreKit
{
  /// <summary>
  /// Files on disk, and entries of the archives that are open as packages (read and written
  /// through their package).
  /// </summary>
  public class FileSystem
  {
    /// <summary>
    /// Every package opened through OpenPackage, until Unregister removes it; a lookup takes the
    /// first match.
    /// </summary>
    static readonly List<IFilePackage> sPackages = new List<IFilePackage>();

    public static FileSystem Shared { get; } = new FileSystem();

    public event EventHandler<FileSetEventArgs> FileSet;

    public static IFilePackage OpenPackage(IUrl url, FileAccess access, FileShare share)
    {
      string ext = url.Extension.ToLowerInvariant();
      // Only epub and epubt archives are accepted; any other extension throws before anything is
      // registered.
      if (ext != "epub" && ext != "epubt")
        throw new NotSupportedException(url.ToString());
      IFilePackage package = new EpubPackage(url, access, share);
      sPackages.Add(package);
      return package;
    }

    internal static void Unregister(IFilePackage package)
    {
      sPackages.Remove(package);
    }

    static IFilePackage FindPackage(IUrl url)
    {
      if (!url.IsZipEntry)
        return null;
      string path = Path.GetFullPath(url.ToFileSystemPath());
      // An entry url's file-system path is its archive's path, so both sides become full disk
      // paths compared ignoring case, e.g. "C:/Books/a.epub!/x.xhtml" matches a package opened
      // from "c:\books\A.EPUB".
      return sPackages.Find(p => string.Equals(Path.GetFullPath(p.SourceUrl.ToFileSystemPath()), path, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The package of an entry url (throws when its archive is not open), null for a disk url.</summary>
    static IFilePackage EntryPackage(IUrl url)
    {
      IFilePackage package = FindPackage(url);
      if (package == null && url.IsZipEntry)
        throw new FileNotFoundException(S.Get("The archive is not open."), url.ToString());
      return package;
    }

    public static void DeleteFile(IUrl url)
    {
      IFilePackage package = EntryPackage(url);
      if (package == null)
      {
        File.Delete(url.ToFileSystemPath());
        return;
      }
      package.DeleteFile(new Url(url.ZipEntry));
      // Raised on the shared instance because this method is static.
      Shared.FileSet?.Invoke(Shared, new FileSetEventArgs(url));
    }

    public static void CopyFile(IUrl source, IUrl target)
    {
      // Works on disk paths only and overwrites an existing target.
      File.Copy(source.ToFileSystemPath(), target.ToFileSystemPath(), true);
    }

    /// <summary>
    /// The read-only attribute, or (off Windows) no write permission for this user.
    /// </summary>
    public static bool IsReadOnly(IUrl url)
    {
      string path = url.ToFileSystemPath();
      if (!File.Exists(path))
        return false;
      if (new FileInfo(path).IsReadOnly)
        return true;
      // access returns 0 when the asked permission is granted, so any other result means the file
      // is not writable.
      return Environment.OSVersion.Platform == PlatformID.Unix && access(path, 2) != 0;
    }

    [DllImport("libc", SetLastError = true)]
    static extern int access(string path, int mode);

    public Stream OpenFile(IUrl url)
    {
      IFilePackage package = EntryPackage(url);
      if (package == null)
        return File.OpenRead(url.ToFileSystemPath());
      return package.MapFile(new Url(url.ZipEntry));
    }

    public MemoryStream MapFile(IUrl url)
    {
      MemoryStream copy = new MemoryStream();
      // The whole content is copied, so the source stream is closed before returning.
      using (Stream stream = OpenFile(url))
        stream.CopyTo(copy);
      copy.Position = 0;
      return copy;
    }

    public void WriteToDisk(Stream stream, IUrl url)
    {
      IFilePackage package = EntryPackage(url);
      if (package == null)
      {
        // File.Create truncates an existing file; copying starts at the stream's current position.
        using (FileStream file = File.Create(url.ToFileSystemPath()))
          stream.CopyTo(file);
        return;
      }
      package.WriteFile(new Url(url.ZipEntry), stream);
      FileSet?.Invoke(this, new FileSetEventArgs(url));
    }

    public bool DoesFileExist(IUrl url)
    {
      IFilePackage package = FindPackage(url);
      if (package != null)
        return package.DoesFileExist(new Url(url.ZipEntry));
      // An entry whose archive is not open counts as missing here, where OpenFile would throw.
      return !url.IsZipEntry && File.Exists(url.ToFileSystemPath());
    }
  }
}
