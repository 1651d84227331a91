using System;
using System.IO;

namespace TELTATRO.CoreKit
{
  /// <summary>
  /// A path value with '/' separators: a file on disk, a "resources:" or "applanguage:" file beside
  /// the running exe, a web address, a path relative to a package, or an entry inside a zip-based
  /// archive ("archive!/entry").
  /// </summary>
  public interface IUrl
  {
    string Name { get; }
    string NameWithoutExtension { get; }
    string Extension { get; }
    string OpenAs { get; }
    string Title { get; }
    bool IsEmpty { get; }
    bool IsFileArchive { get; }
    bool IsZipEntry { get; }
    IUrl ZipArchiveUrl { get; }
    string ZipEntry { get; }
    bool DoesFileExist();
    IUrl AddFile(string name);
    IUrl AddZipFile(string entry);
    IUrl AddZipFile(IUrl entry);
    string ToFileSystemPath();
    Url ToUrl();
  }

  public class Url : IUrl
  {
    public const string ZipSeparator = "!/";

    string mValue;

    public Url(string value)
    {
      // Null becomes empty and backslashes become '/', so the other members only handle '/'.
      mValue = (value ?? "").Replace('\\', '/');
    }

    public Url(IUrl baseUrl, IUrl relative) : this(baseUrl, relative == null ? "" : relative.ToString())
    {
    }

    public Url(IUrl baseUrl, string relative) : this(Combine(baseUrl == null ? "" : baseUrl.ToString(), relative))
    {
    }

    static string Combine(string folder, string relative)
    {
      relative = (relative ?? "").Replace('\\', '/');
      if (folder.Length == 0)
        return relative;
      if (relative.Length == 0)
        return folder;
      // Trailing separators on the folder are dropped, e.g. "a/b/" with "c.css" gives "a/b/c.css";
      // an empty side returns the other unchanged.
      return folder.TrimEnd('/', '\\') + "/" + relative;
    }

    public string OpenAs { get; set; }

    public string Title { get; set; }

    public bool IsEmpty
    {
      get { return mValue.Length == 0; }
    }

    public bool IsZipEntry
    {
      get { return mValue.Contains(ZipSeparator); }
    }

    public IUrl ZipArchiveUrl
    {
      // Splits at the first separator, e.g. "C:/b/a.epub!/OEBPS/c1.xhtml" gives the archive
      // "C:/b/a.epub" and the entry "OEBPS/c1.xhtml".
      get { return IsZipEntry ? new Url(mValue.Substring(0, mValue.IndexOf(ZipSeparator, StringComparison.Ordinal))) : null; }
    }

    public string ZipEntry
    {
      get { return IsZipEntry ? mValue.Substring(mValue.IndexOf(ZipSeparator, StringComparison.Ordinal) + ZipSeparator.Length) : null; }
    }

    public string Name
    {
      get
      {
        string v = mValue.TrimEnd('/');
        // A ':' also ends the folder part, so "applanguage:en.xml" gives "en.xml"; a trailing '/'
        // is dropped first, so "a/b/" gives "b".
        int i = v.LastIndexOfAny(new[] { '/', ':' });
        return i < 0 ? v : v.Substring(i + 1);
      }
    }

    public string NameWithoutExtension
    {
      get
      {
        string name = Name;
        int i = name.LastIndexOf('.');
        // A dot at index 0 starts no extension: ".config" keeps its whole name and has the
        // extension "".
        return i <= 0 ? name : name.Substring(0, i);
      }
    }

    public string Extension
    {
      get
      {
        string name = Name;
        int i = name.LastIndexOf('.');
        return i <= 0 ? "" : name.Substring(i + 1);
      }
      set
      {
        string ext = (value ?? "").TrimStart('.');
        string name = Name;
        string folder = mValue.Substring(0, mValue.Length - name.Length);
        // E.g. "dir/book.epub" set to ".zip" or "zip" becomes "dir/book.zip"; an empty value
        // removes the extension.
        mValue = folder + NameWithoutExtension + (ext.Length > 0 ? "." + ext : "");
      }
    }

    public bool IsFileArchive
    {
      get
      {
        // An entry is never an archive itself, even one named x.zip.
        if (IsZipEntry)
          return false;
        string ext = Extension.ToLowerInvariant();
        return ext == "epub" || ext == "epubt" || ext == "zip";
      }
    }

    public bool DoesFileExist()
    {
      return FileSystem.Shared.DoesFileExist(this);
    }

    public IUrl AddFile(string name)
    {
      return new Url(this, name);
    }

    /// <summary>The entry inside this archive; a fragment ("#s1") names no part of the file and is left out.</summary>
    public IUrl AddZipFile(string entry)
    {
      // A leading '/' is trimmed, so "a.epub" with "/OEBPS/c1.xhtml#s1" gives
      // "a.epub!/OEBPS/c1.xhtml".
      return new Url(mValue + ZipSeparator + (entry ?? "").Split('#')[0].Replace('\\', '/').TrimStart('/'));
    }

    public IUrl AddZipFile(IUrl entry)
    {
      return AddZipFile(entry.ToString());
    }

    /// <summary>
    /// The path on disk: "resources:X" is Resources/X and "applanguage:X" is Language/X beside the
    /// running exe; a zip entry gives its archive's path.
    /// </summary>
    public string ToFileSystemPath()
    {
      // FileSystem relies on this archive path to match an entry to its open package.
      if (IsZipEntry)
        return ZipArchiveUrl.ToFileSystemPath();
      string v = mValue;
      if (v.StartsWith("resources:", StringComparison.OrdinalIgnoreCase))
        v = Path.Combine(ApplicationFolder, "Resources", v.Substring("resources:".Length));
      else if (v.StartsWith("applanguage:", StringComparison.OrdinalIgnoreCase))
        v = Path.Combine(ApplicationFolder, "Language", v.Substring("applanguage:".Length));
      else if (v.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
        v = new Uri(v).LocalPath;
      // Separators become the platform's only after any prefix has been replaced.
      return v.Replace('/', Path.DirectorySeparatorChar);
    }

    public bool IsWebAddress
    {
      get { return mValue.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || mValue.StartsWith("https://", StringComparison.OrdinalIgnoreCase); }
    }

    public Url ToUrl()
    {
      // OpenAs and Title are copied too, which the equality check alone would not preserve.
      return new Url(mValue) { OpenAs = OpenAs, Title = Title };
    }

    public override string ToString()
    {
      return mValue;
    }

    public override bool Equals(object obj)
    {
      IUrl other = obj as IUrl;
      // E.g. "C:\Books\" equals "c:/books".
      return other != null && string.Equals(Normalize(mValue), Normalize(other.ToString()), StringComparison.OrdinalIgnoreCase);
    }

    static string Normalize(string value)
    {
      return value.Replace('\\', '/').TrimEnd('/');
    }

    public override int GetHashCode()
    {
      // Lowercased so that urls equal under the case-insensitive Equals also hash alike.
      return Normalize(mValue).ToLowerInvariant().GetHashCode();
    }

    /// <summary>
    /// The folder of the running exe, where its Resources and Language folders ship.
    /// </summary>
    public static string ApplicationFolder
    {
      get { return AppDomain.CurrentDomain.BaseDirectory; }
    }

    public static IUrl ExecutablePath
    {
      get
      {
        var entry = System.Reflection.Assembly.GetEntryAssembly();
        // GetEntryAssembly can be null when the process was not started from a managed exe, hence
        // the fallback.
        return new Url(entry != null ? entry.Location : System.Windows.Forms.Application.ExecutablePath);
      }
    }

    public static IUrl GenerateTemporary(string extension)
    {
      // The "N" format gives 32 hex digits without hyphens; "txt" and ".txt" both give a ".txt"
      // suffix, and a null or empty extension gives none.
      string name = Guid.NewGuid().ToString("N") + (string.IsNullOrEmpty(extension) ? "" : "." + extension.TrimStart('.'));
      return new Url(Path.Combine(Path.GetTempPath(), name));
    }

    public static Url CreateWithTitle(string url, string title)
    {
      return new Url(url) { Title = title };
    }
  }
}
