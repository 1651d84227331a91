using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.EpubExplorerKit;

/// <summary>
/// A copy of the example's sample.epub, opened as the example host opens it.
/// </summary>
public abstract class BookTests : IDisposable
{
  protected readonly string BookPath;
  protected EpubExplorer Editor;

  protected BookTests()
  {
    BookPath = Path.Combine(TestHome.Folder, Path.GetRandomFileName() + ".epub");
    File.Copy("sample.epub", BookPath);
    Editor = Start(BookPath);
  }

  protected static EpubExplorer Start(string path)
  {
    EpubExplorer editor = new EpubExplorer();
    editor.Open(new Url(Path.GetFullPath(path)));
    editor.Show();
    Application.DoEvents();
    return editor;
  }

  /// <summary>
  /// Opens a copy of oebps.epub instead: its OPF in OEBPS/, a navPoint src with a fragment,
  /// itemrefs without linear and a second chapter with a longer path.
  /// </summary>
  protected void OpenOtherLayout()
  {
    Dispose();
    File.Copy("oebps.epub", BookPath, true);
    Editor = Start(BookPath);
  }

  public void Dispose()
  {
    Editor.Close();
    Editor.Dispose();
  }

  protected TabControl Tabs
  {
    get { return Modal.Find<TabControl>(Editor).First(); }
  }

  protected T Page<T>() where T : Dialog
  {
    foreach (TabPage tab in Tabs.TabPages)
    {
      T page = Modal.Find<T>(tab).FirstOrDefault();
      if (page == null)
        continue;
      Tabs.SelectedTab = tab;
      Application.DoEvents();
      page.UpdatePageUI();
      return page;
    }
    return null;
  }

  protected static Button Button(Control page, string name)
  {
    page.FindForm();
    ((Dialog)page).UpdatePageUI();
    return Modal.Find<Button>(page).First(b => b.Name == name);
  }

  protected static void Click(Control page, string name)
  {
    Button(page, name).PerformClick();
    Application.DoEvents();
  }

  protected static DataGridView Grid(Control page)
  {
    return Modal.Find<DataGridView>(page).First();
  }

  protected static string[] Column(Control page, string column)
  {
    return Grid(page).Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells[column].Value).ToArray();
  }

  protected static void Select(Control page, params int[] rows)
  {
    DataGridView grid = Grid(page);
    grid.ClearSelection();
    foreach (int row in rows)
      grid.Rows[row].Selected = true;
  }

  protected void Tool(string text)
  {
    Modal.Find<ToolStrip>(Editor).First().Items.Cast<ToolStripItem>().First(i => i.Text == text).PerformClick();
    Application.DoEvents();
  }

  /// <summary>An entry of a book file on disk, as text ("" when missing).</summary>
  protected static string Entry(string book, string entry)
  {
    using (ZipArchive zip = ZipFile.OpenRead(book))
    {
      ZipArchiveEntry e = zip.GetEntry(entry);
      if (e == null)
        return "";
      using (StreamReader reader = new StreamReader(e.Open()))
        return reader.ReadToEnd();
    }
  }

  protected static XmlDocument Xml(string book, string entry)
  {
    XmlDocument doc = new XmlDocument();
    doc.LoadXml(Entry(book, entry));
    return doc;
  }

  /// <summary>Runs the action and returns what it handed to the desktop's opener.</summary>
  protected static string Opened(Action action)
  {
    int before = TestHome.Opened(0).Length;
    action();
    return TestHome.Opened(before + 1).Last();
  }

  protected void Save()
  {
    Tool("Save");
  }
}
