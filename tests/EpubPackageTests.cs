/*
 * Tests the EPUB package layer directly: Book zips a small book into the temp folder, Open loads
 * it through FileSystem.OpenPackage, and each test reads, writes or deletes entries through
 * zip-entry URLs or edits the OPF and NCX. The checks cover that manifest, spine and navigation
 * stay in step with the files, that changes can be undone, and that a commit writes a valid
 * archive.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.EpubKit;
using TELTATRO.FilePackageKit;
using Xunit;

public class EpubPackageTests
{
  // A small book: OPF, 2 chapters, css, NCX with a nested navPoint.
  public static string Book()
  {
    string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".epub");
    // Entries are written in array order, mimetype first; the manifest lists c3 with no ch3.htm
    // entry, the spine holds only c1 and c2, and the NCX nests n2 inside n1.
    var files = new[] {
      "mimetype", "application/epub+zip",
      "META-INF/container.xml", "<?xml version='1.0'?><container version='1.0' xmlns='urn:oasis:names:tc:opendocument:xmlns:container'><rootfiles><rootfile full-path='OPS/content.opf' media-type='application/oebps-package+xml'/></rootfiles></container>",
      "OPS/content.opf", "<?xml version='1.0'?><package xmlns='http://www.idpf.org/2007/opf' version='2.0'><metadata xmlns:dc='http://purl.org/dc/elements/1.1/'><dc:title>Book</dc:title><dc:creator>Ann</dc:creator><dc:language>en</dc:language></metadata>\n<manifest>\n<item id='ncx' href='toc.ncx' media-type='application/x-dtbncx+xml'/>\n<item id='c1' href='ch1.htm' media-type='application/xhtml+xml'/>\n<item id='c2' href='ch2.htm' media-type='application/xhtml+xml'/>\n<item id='css' href='style.css' media-type='text/css'/>\n<item id='c3' href='ch3.htm' media-type='application/xhtml+xml'/>\n</manifest>\n<spine toc='ncx'>\n<itemref idref='c1'/>\n<itemref idref='c2'/>\n</spine></package>",
      "OPS/ch1.htm", "<html xmlns='http://www.w3.org/1999/xhtml'><body><p>One</p></body></html>",
      "OPS/ch2.htm", "<html xmlns='http://www.w3.org/1999/xhtml'><body><p>Two</p></body></html>",
      "OPS/style.css", "p {}",
      "OPS/toc.ncx", "<?xml version='1.0'?><ncx xmlns='http://www.daisy.org/z3986/2005/ncx/' version='2005-1'><head/><docTitle><text>Book</text></docTitle><navMap>\n<navPoint id='n1' playOrder='1'><navLabel><text>One</text></navLabel><content src='ch1.htm'/>\n<navPoint id='n2' playOrder='2'><navLabel><text>Two</text></navLabel><content src='ch2.htm'/></navPoint>\n</navPoint>\n</navMap></ncx>" };
    using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
      for (int i = 0; i < files.Length; i += 2)
        using (var w = new StreamWriter(zip.CreateEntry(files[i]).Open()))
          w.Write(files[i + 1]);
    return path;
  }

  static EpubPackage Open(string path, FileAccess a = FileAccess.ReadWrite) => (EpubPackage)FileSystem.OpenPackage(new Url(path), a, FileShare.None);
  static MemoryStream Text(string s) => new MemoryStream(Encoding.UTF8.GetBytes(s));
  static string Read(IUrl url) => new StreamReader(FileSystem.Shared.OpenFile(url)).ReadToEnd();
  /// <summary>
  /// Takes the idref of each itemref element, skipping whitespace text nodes.
  /// </summary>
  static string[] Spine(EpubPackage p) => p.Manifest.SpineNode.ChildNodes.OfType<XmlElement>().Select(e => e.GetAttribute("idref")).ToArray();

  [Fact]
  public void UrlForms()
  {
    // An entry URL keeps archive path and entry path apart; Name and Extension come from the
    // entry's last segment.
    IUrl entry = new Url("x/book.epub").AddZipFile("OPS/ch1.htm");
    Assert.True(entry.IsZipEntry && !entry.IsFileArchive && new Url("x/book.epub").IsFileArchive);
    Assert.Equal(new Url("x/book.epub"), entry.ZipArchiveUrl);
    Assert.Equal("OPS/ch1.htm", entry.ZipEntry);
    Assert.Equal("ch1.htm", entry.Name);
    Assert.Equal("htm", entry.Extension);
  }

  [Fact]
  public void EntriesReadAndWrittenThroughOpenPackage()
  {
    string path = Book();
    IUrl ch1 = new Url(path).AddZipFile("OPS/ch1.htm");
    // Entry URLs resolve only while their package is open: missing before Open and again after
    // Close.
    Assert.False(ch1.DoesFileExist());
    EpubPackage p = Open(path);
    Assert.Contains("One", Read(ch1));
    IUrl seen = null;
    System.EventHandler<FileSetEventArgs> h = (s, e) => seen = e.Url;
    FileSystem.Shared.FileSet += h;
    // Writing through the shared file system raises FileSet with the entry's URL and replaces its
    // contents.
    FileSystem.Shared.WriteToDisk(Text("<p>New</p>"), ch1);
    FileSystem.Shared.FileSet -= h;
    Assert.Equal(ch1, seen);
    Assert.Equal("<p>New</p>", Read(ch1));
    p.Close();
    Assert.False(ch1.DoesFileExist());
  }

  [Fact]
  public void NewFileGainsManifestItem()
  {
    string path = Book();
    EpubPackage p = Open(path);
    FileSystem.Shared.WriteToDisk(Text("x"), new Url(path).AddZipFile("OPS/img/a.png"));
    // Hrefs are relative to the OPF folder, so OPS/img/a.png is found as img/a.png; the media type
    // follows from the png extension.
    var item = (XmlElement)p.Manifest.LookupManifestEntry(new Url("img/a.png"));
    Assert.Equal("image/png", item.GetAttribute("media-type"));
    Assert.Equal(new Url("img/a.png"), p.Manifest.LookupUrl(item.GetAttribute("id")));
    p.Close();
  }

  [Fact]
  public void DeletedItemReturnsAtItsPlace()
  {
    string path = Book();
    EpubPackage p = Open(path);
    IUrl css = new Url(path).AddZipFile("OPS/style.css");
    XmlNode item = p.Manifest.LookupManifestEntry(new Url("style.css"));
    FileSystem.DeleteFile(css);
    Assert.False(css.DoesFileExist());
    Assert.Null(p.Manifest.LookupId(new Url("style.css")));
    FileSystem.Shared.WriteToDisk(Text("p {}"), css);
    // Rewriting the deleted file restores the same manifest node at its old place, still before
    // c3.
    Assert.Same(item, p.Manifest.LookupManifestEntry(new Url("style.css")));
    Assert.Equal("c3", ((XmlElement)item.NextSibling).GetAttribute("id"));
    p.Close();
  }

  [Fact]
  public void ReadOnlyFileAndPackage()
  {
    string path = Book();
    Assert.False(FileSystem.IsReadOnly(new Url(path)));
    File.SetAttributes(path, FileAttributes.ReadOnly);
    Assert.True(FileSystem.IsReadOnly(new Url(path)));
    EpubPackage p = Open(path, FileAccess.Read);
    // A package opened for reading refuses writes.
    Assert.Throws<System.InvalidOperationException>(() => p.WriteFile(new Url("OPS/a.css"), Text("")));
    p.Close();
  }

  [Fact]
  public void CommitKeepsMimetypeFirstAndStored()
  {
    string path = Book();
    EpubPackage p = Open(path);
    p.PropertiesNode.FirstChild.InnerText = "Changed";
    p.Navigation.NavMap.AppendChild(p.Navigation.Create("chapter", "Three", new Url("ch3.htm")));
    p.AddNonManifestFile(new Url("OPS/ch3.htm"), Text("<p>3</p>"));
    p.CommitChanges();
    p.Close();
    byte[] raw = File.ReadAllBytes(path);
    // In the ZIP format, bytes 8 and 9 of the first local header hold the compression method, so a
    // zero sum means stored; the name starts at offset 30, so the first entry must be mimetype.
    Assert.Equal(0, raw[8] + raw[9]);
    Assert.Equal("mimetype", Encoding.ASCII.GetString(raw, 30, 8));
    p = Open(path);
    Assert.Equal("Changed", p.PropertiesNode.FirstChild.InnerText);
    // After reopening the nesting survives: Two is still the last child of the first navPoint, and
    // the appended Three follows it at the top level.
    XmlNode one = p.Navigation.NavMap.FirstChild, two = one.LastChild;
    Assert.Equal("Two", two.NavPointTitle());
    Assert.Equal("ch1.htm", two.ParentNavPoint().NavPointSource());
    Assert.Equal("Three", one.NextNavPoint().NavPointTitle());
    Assert.True(p.DoesFileExist(new Url("OPS/ch3.htm")));
    p.Close();
  }

  [Fact]
  public void NewChapterGoesAfterRowAndUndoes()
  {
    EpubPackage p = Open(Book());
    // The last argument is the spine row to insert after: 0 puts the chapter after c1, and -1
    // appends it at the end.
    var change = new NewChapterEpubChange(p, new Url("new.htm"), Text("<p/>"), 0);
    change.Do();
    string id = p.Manifest.LookupId(new Url("new.htm"));
    Assert.Equal(new[] { "c1", id, "c2" }, Spine(p));
    Assert.True(p.DoesFileExist(new Url("OPS/new.htm")));
    // Undo removes the spine entry, the manifest item and the file.
    change.Undo();
    Assert.Equal(new[] { "c1", "c2" }, Spine(p));
    Assert.Null(p.Manifest.LookupId(new Url("new.htm")));
    Assert.False(p.DoesFileExist(new Url("OPS/new.htm")));
    new NewChapterEpubChange(p, new Url("end.htm"), Text("<p/>"), -1).Do();
    Assert.Equal(p.Manifest.LookupId(new Url("end.htm")), Spine(p).Last());
    p.Close();
  }
}
