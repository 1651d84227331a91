/*
 * Reads every file entry of the archive into memory at construction. It finds the OPF through
 * META-INF/container.xml and the NCX through the manifest, and keeps those two as XmlDocuments
 * that Manifest and Navigation edit in place. WriteFile and DeleteFile change the entries and keep
 * manifest items in step, remembering deleted items so a rewrite restores them; the NonManifest
 * variants touch only the bytes. Nothing reaches disk until CommitChanges, which serializes the
 * two documents afresh and rebuilds the whole zip in the file stream opened by the constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.FilePackageKit;

namespace TELTATRO.EpubKit
{
  /// <summary>
  /// An eBook open from its archive file: the file is held while open, its entries live in
  /// memory (the OPF and NCX as XmlDocuments) and CommitChanges writes them all back.
  /// </summary>
  public class EpubPackage : IFilePackage
  {
    /// <summary>
    /// CommitChanges puts this entry first and uncompressed, and ToRelative never maps it to an
    /// href.
    /// </summary>
    const string MimeTypeEntry = "mimetype";

    readonly FileAccess mAccess;
    readonly FileShare mShare;
    FileStream mFile;
    /// <summary>
    /// Entry names in archive order, with added ones at the end, so a commit keeps the original
    /// order; mEntries holds the bytes under the same names.
    /// </summary>
    readonly List<string> mNames = new List<string>();
    readonly Dictionary<string, byte[]> mEntries = new Dictionary<string, byte[]>();
    /// <summary>
    /// Entries kept as parsed XML (the OPF and NCX); Bytes serializes these instead of their stored
    /// bytes in mEntries.
    /// </summary>
    readonly Dictionary<string, XmlDocument> mDocuments = new Dictionary<string, XmlDocument>();
    /// <summary>
    /// Manifest items taken out by DeleteFile, keyed by href, each with the node that followed it,
    /// so WriteFile can put the same item back in its place.
    /// </summary>
    readonly Dictionary<string, XmlNode[]> mRemovedItems = new Dictionary<string, XmlNode[]>();
    readonly string mOpfPath;
    readonly IUrl mOPSFolder;

    public EpubPackage(IUrl url, FileAccess access, FileShare share)
    {
      SourceUrl = url;
      mAccess = access;
      mShare = share;
      // mFile is opened first; the ZipArchive reads through it with leaveOpen set, so the handle
      // stays held for CommitChanges.
      ReopenInternal();
      using (ZipArchive zip = new ZipArchive(mFile, ZipArchiveMode.Read, true))
        foreach (ZipArchiveEntry entry in zip.Entries)
        {
          // Folder entries carry no data and are skipped.
          if (entry.FullName.EndsWith("/"))
            continue;
          MemoryStream data = new MemoryStream();
          using (Stream stream = entry.Open())
            stream.CopyTo(data);
          mNames.Add(entry.FullName);
          mEntries[entry.FullName] = data.ToArray();
        }
      XmlDocument container = LoadDocument("META-INF/container.xml");
      mOpfPath = container.SelectSingleNode("//*[local-name()='rootfile']/@full-path").Value;
      // Example: "OEBPS/content.opf" gives the OPS folder "OEBPS"; "content.opf" at the root gives
      // an empty folder.
      int slash = mOpfPath.LastIndexOf('/');
      mOPSFolder = new Url(slash < 0 ? "" : mOpfPath.Substring(0, slash));
      XmlDocument opf = LoadDocument(mOpfPath);
      mDocuments[mOpfPath] = opf;
      Manifest = new Manifest(opf);
      // Every manifest item with the NCX media type is loaded into mDocuments; with several,
      // Navigation ends on the last, and with none it stays null.
      foreach (XmlNode item in Manifest.ManifestNode.ChildNodes)
        if (item is XmlElement e && e.GetAttribute("media-type") == "application/x-dtbncx+xml")
        {
          // The href is relative to the OPS folder, so it is resolved to the archive path used as
          // the key.
          string ncxPath = ToOPSFile(new Url(e.GetAttribute("href"))).ToString();
          XmlDocument ncx = LoadDocument(ncxPath);
          mDocuments[ncxPath] = ncx;
          Navigation = new Navigation(ncx);
        }
    }

    XmlDocument LoadDocument(string name)
    {
      // With no resolver, DTDs or other external resources named by the entry are not fetched.
      XmlDocument doc = new XmlDocument { XmlResolver = null };
      doc.Load(new MemoryStream(mEntries[name]));
      return doc;
    }

    public IUrl SourceUrl { get; }

    public Manifest Manifest { get; }

    public Navigation Navigation { get; }

    public XmlNode PropertiesNode
    {
      get { return Manifest.Child("metadata"); }
    }

    bool IsReadOnly
    {
      get { return mAccess == FileAccess.Read; }
    }

    public IUrl ToOPSFile(IUrl relative)
    {
      return new Url(mOPSFolder, relative);
    }

    /// <summary>The href of an entry in the OPS folder, null for other entries.</summary>
    string ToRelative(string name)
    {
      // Example with OPS folder "OEBPS": "OEBPS/Text/ch1.xhtml" gives "Text/ch1.xhtml";
      // "OEBPS/content.opf", "mimetype", META-INF entries and anything outside OEBPS give null.
      string folder = mOPSFolder.IsEmpty ? "" : mOPSFolder + "/";
      if (!name.StartsWith(folder, StringComparison.Ordinal) || name == mOpfPath || name == MimeTypeEntry || name.StartsWith("META-INF/", StringComparison.Ordinal))
        return null;
      return name.Substring(folder.Length);
    }

    public bool DoesFileExist(IUrl entry)
    {
      return mEntries.ContainsKey(entry.ToString());
    }

    public MemoryStream MapFile(IUrl entry)
    {
      string name = entry.ToString();
      if (!mEntries.ContainsKey(name))
        throw new FileNotFoundException(entry.ToString());
      return new MemoryStream(Bytes(name));
    }

    byte[] Bytes(string name)
    {
      // The OPF and NCX are serialized from their XmlDocuments so edits made through Manifest or
      // Navigation are included; other entries return their stored bytes.
      if (!mDocuments.TryGetValue(name, out XmlDocument doc))
        return mEntries[name];
      MemoryStream data = new MemoryStream();
      // UTF-8 without a byte-order mark, indented, so the bytes can differ from those read.
      using (XmlWriter writer = XmlWriter.Create(data, new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true }))
        doc.Save(writer);
      return data.ToArray();
    }

    public void AddNonManifestFile(IUrl entry, Stream data)
    {
      CheckWritable();
      string name = entry.ToString();
      MemoryStream copy = new MemoryStream();
      data.CopyTo(copy);
      if (!mEntries.ContainsKey(name))
        mNames.Add(name);
      mEntries[name] = copy.ToArray();
      // The same XmlDocument object is reloaded, so Manifest and Navigation keep pointing at it
      // and Bytes does not write the old tree over the new content.
      if (mDocuments.TryGetValue(name, out XmlDocument doc))
        doc.Load(new MemoryStream(mEntries[name]));
    }

    public void DeleteNonManifestFile(IUrl entry)
    {
      CheckWritable();
      // Removing a name that is not there does nothing; manifest items are left as they are.
      mNames.Remove(entry.ToString());
      mEntries.Remove(entry.ToString());
    }

    /// <summary>
    /// Writes the entry; a file in the OPS folder without a manifest item gains one (the item
    /// it had before it was deleted, when there was one).
    /// </summary>
    public void WriteFile(IUrl entry, Stream data)
    {
      // Checks writability first, so a read-only package throws before the manifest changes.
      AddNonManifestFile(entry, data);
      string href = ToRelative(entry.ToString());
      // Entries outside the OPS folder, or whose href is already listed, get no item.
      if (href == null || Manifest.LookupManifestEntry(new Url(href)) != null)
        return;
      XmlNode manifest = Manifest.ManifestNode;
      if (mRemovedItems.TryGetValue(href, out XmlNode[] removed))
      {
        mRemovedItems.Remove(href);
        // The old item goes back before its former next sibling only while that sibling is still
        // in the manifest; otherwise it goes at the end.
        if (removed[1] != null && removed[1].ParentNode == manifest)
          manifest.InsertBefore(removed[0], removed[1]);
        else
          manifest.AppendChild(removed[0]);
      }
      else
        manifest.AppendChild(Manifest.CreateItem(href, MediaType(entry.Extension)));
    }

    public void DeleteFile(IUrl entry)
    {
      DeleteNonManifestFile(entry);
      string href = ToRelative(entry.ToString());
      XmlNode item = href == null ? null : Manifest.LookupManifestEntry(new Url(href));
      if (item == null)
        return;
      // Keeping the item rather than making a new one later preserves its id, which spine itemrefs
      // may still name.
      mRemovedItems[href] = new[] { item, item.NextSibling };
      item.ParentNode.RemoveChild(item);
    }

    static string MediaType(string extension)
    {
      // Lower-cased so "PNG" matches "png"; unknown extensions get application/octet-stream.
      switch (extension.ToLowerInvariant())
      {
        case "htm": case "html": case "xhtm": case "xhtml": return "application/xhtml+xml";
        case "css": return "text/css";
        case "png": return "image/png";
        case "jpg": case "jpeg": return "image/jpeg";
        case "gif": return "image/gif";
        case "svg": return "image/svg+xml";
        case "ncx": return "application/x-dtbncx+xml";
        case "ttf": return "application/x-font-ttf";
        case "otf": return "application/vnd.ms-opentype";
        case "xml": return "application/xml";
        default: return "application/octet-stream";
      }
    }

    void CheckWritable()
    {
      if (IsReadOnly)
        throw new InvalidOperationException(string.Format(S.Get("{0} is open read-only."), SourceUrl.Name));
    }

    /// <summary>
    /// Rewrites the archive file: `mimetype` first and stored (ZipArchive cannot store, so the
    /// zip is written here), then the other entries deflated. A read-only package has nothing
    /// to write.
    /// </summary>
    public void CommitChanges()
    {
      if (IsReadOnly)
        return;
      List<string> names = new List<string>(mNames);
      if (names.Remove(MimeTypeEntry))
        names.Insert(0, MimeTypeEntry);
      DateTime now = DateTime.Now;
      // DOS time: hour in bits 11 to 15, minute in 5 to 10, seconds halved; 14:37:50 gives 14<<11
      // | 37<<5 | 25 = 29881.
      ushort time = (ushort)((now.Hour << 11) | (now.Minute << 5) | (now.Second / 2));
      // DOS date: years since 1980 in bits 9 to 15, month in 5 to 8, day in 0 to 4; every entry
      // gets the same commit time.
      ushort date = (ushort)(((now.Year - 1980) << 9) | (now.Month << 5) | now.Day);
      // Every entry is already in memory, so the file can be cut to empty and rewritten from the
      // start.
      mFile.SetLength(0);
      MemoryStream central = new MemoryStream();
      using (BinaryWriter file = new BinaryWriter(mFile, Encoding.UTF8, true))
      using (BinaryWriter directory = new BinaryWriter(central))
      {
        foreach (string name in names)
        {
          byte[] data = Bytes(name);
          bool stored = name == MimeTypeEntry;
          byte[] packed = stored ? data : Deflate(data);
          byte[] fileName = Encoding.UTF8.GetBytes(name);
          uint offset = (uint)mFile.Position;
          // Fields shared by the local header and the central record: version needed 2.0, flags,
          // method (0 stored, 8 deflate), time, date, CRC, both sizes, name length and no extra
          // field.
          Action<BinaryWriter> fields = w =>
          {
            w.Write((ushort)20);
            // Bit 11 marks a UTF-8 name; it is set when the UTF-8 bytes outnumber the characters,
            // that is for any non-ASCII name.
            w.Write((ushort)(fileName.Length == name.Length ? 0 : 0x800));
            w.Write((ushort)(stored ? 0 : 8));
            w.Write(time);
            w.Write(date);
            w.Write(Crc32(data));
            w.Write(packed.Length);
            w.Write(data.Length);
            w.Write((ushort)fileName.Length);
            w.Write((ushort)0);
          };
          file.Write(0x04034b50);
          fields(file);
          file.Write(fileName);
          file.Write(packed);
          // Central records are built in memory until every entry is written; the first 20 is the
          // version made by.
          directory.Write(0x02014b50);
          directory.Write((ushort)20);
          fields(directory);
          // Comment length, disk number, internal and external attributes, all zero.
          directory.Write(new byte[10]);
          directory.Write(offset);
          directory.Write(fileName);
        }
        uint start = (uint)mFile.Position;
        file.Write(central.ToArray());
        // End of central directory: the four zero bytes are this disk and the directory's disk,
        // then the entry counts, directory size and offset, and no comment.
        file.Write(0x06054b50);
        file.Write(0);
        file.Write((ushort)names.Count);
        file.Write((ushort)names.Count);
        file.Write((uint)central.Length);
        file.Write(start);
        file.Write((ushort)0);
      }
      mFile.Flush();
    }

    static byte[] Deflate(byte[] data)
    {
      MemoryStream packed = new MemoryStream();
      // DeflateStream writes raw deflate, the form zip method 8 holds; disposing it flushes the
      // last block, and leaveOpen keeps packed readable.
      using (DeflateStream deflate = new DeflateStream(packed, CompressionLevel.Optimal, true))
        deflate.Write(data, 0, data.Length);
      return packed.ToArray();
    }

    static uint Crc32(byte[] data)
    {
      // CRC-32 as zip uses it: an all-ones start, the reflected polynomial applied bit by bit, and
      // the result complemented.
      uint crc = 0xFFFFFFFF;
      foreach (byte b in data)
      {
        crc ^= b;
        // The mask -(crc & 1) is all ones only when the low bit is set, so the polynomial is XORed
        // only then.
        for (int k = 0; k < 8; k++)
          crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
      }
      return ~crc;
    }

    public void CloseInternal()
    {
      // The in-memory entries are kept; ReopenInternal must run before a CommitChanges.
      mFile?.Dispose();
      mFile = null;
    }

    public void ReopenInternal()
    {
      mFile = new FileStream(SourceUrl.ToFileSystemPath(), FileMode.Open, mAccess, mShare);
    }

    public void Close()
    {
      // No commit happens here: changes not written by CommitChanges are dropped.
      CloseInternal();
      FileSystem.Unregister(this);
    }
  }
}
