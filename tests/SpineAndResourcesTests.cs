/*
 * Drives the spine and resources pages of a book whose spine lists chapter1, chapter2 and chapter3
 * and whose resources are style.css and cover.png. Each test selects grid rows, queues answers for
 * the modal dialogs a button will show, and clicks. It then checks grid columns or, after Save,
 * the attributes in OPS/content.opf and the book's entries, where an empty Entry result is what
 * the tests expect for a file absent from the book.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.EpubExplorerKit;
using Xunit;

public class SpineAndResourcesTests : BookTests
{
  SpineDialogPage Spine
  {
    get { return Page<SpineDialogPage>(); }
  }

  ResourcesDialogPage Resources
  {
    get { return Page<ResourcesDialogPage>(); }
  }

  string[] Saved(string tag, string attribute)
  {
    Save();
    // Saves first, so the book read back holds the edits.
    return Xml(BookPath, "OPS/content.opf").GetElementsByTagName(tag).Cast<XmlElement>().Select(e => e.GetAttribute(attribute)).ToArray();
  }

  string NewFile(string name, string text)
  {
    // Each call gets a fresh random folder, so the file keeps the exact name the dialog must see.
    string path = Path.Combine(TestHome.Folder, Path.GetRandomFileName(), name);
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    File.WriteAllText(path, text);
    return path;
  }

  static Action<Form> Name(string name)
  {
    // If OK is refused, PerformClick blocks in the refusal's own modal window until the next
    // queued action closes it.
    return f => { Modal.Find<TextBox>(f).First().Text = name; Modal.Click("OK")(f); };
  }

  const string Xhtml = "<html xmlns=\"http://www.w3.org/1999/xhtml\"><head><title>t</title></head><body><p>{0}</p></body></html>";

  [Fact]
  public void DoubleClickOpensTheChapter()
  {
    Select(Spine, 2);
    MethodInfo doubleClick = typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance);
    // OnCellDoubleClick is protected, so reflection raises it as if cell (0, 2) had been
    // double-clicked.
    Assert.EndsWith("chapter3.htm", Opened(() => doubleClick.Invoke(Grid(Spine), new object[] { new DataGridViewCellEventArgs(0, 2) })));
  }

  [Fact]
  public void UpAndDownMoveTheEntryAndStopAtTheEnds()
  {
    Select(Spine, 0);
    Assert.False(Button(Spine, "mUp").Enabled);
    Click(Spine, "mDown");
    Assert.Equal(new[] { "chapter2", "chapter1", "chapter3" }, Column(Spine, "Chapter"));
    Select(Spine, 2);
    Assert.False(Button(Spine, "mDown").Enabled);
    Click(Spine, "mUp");
    Assert.Equal(new[] { "chapter2", "chapter3", "chapter1" }, Column(Spine, "Chapter"));
    Tool("Undo");
    Assert.Equal(new[] { "chapter2", "chapter1", "chapter3" }, Column(Spine, "Chapter"));
    Assert.Equal(new[] { "chapter2", "chapter1", "chapter3" }, Saved("itemref", "idref"));
  }

  [Fact]
  public void NewChapterRefusesAnExistingNameAndLandsAfterTheSelectedRow()
  {
    Select(Spine, 0);
    // The name dialog gets one action: chapter2 is refused, the second queued action closes the
    // refusal's message, and then Intro is typed into the same dialog.
    Modal.Answer(f => { Name("chapter2")(f); Name("Intro")(f); }, Modal.Click("OK"));
    Click(Spine, "mNew");
    Assert.Equal(new[] { "chapter1", "Intro", "chapter2", "chapter3" }, Column(Spine, "Chapter"));
    Assert.Contains("Intro.htm", Saved("item", "href"));
    Assert.Contains("<html", Entry(BookPath, "OPS/Intro.htm"));
    Tool("Undo");
    Assert.Equal(3, Grid(Spine).Rows.Count);
    Assert.DoesNotContain("Intro.htm", Saved("item", "href"));
    // With no row given to Select, the new chapter is appended last.
    Select(Spine);
    Modal.Answer(Name("Outro"));
    Click(Spine, "mNew");
    Assert.Equal("Outro", Column(Spine, "Chapter").Last());
  }

  [Fact]
  public void DuplicateCopiesTheSelectedChapter()
  {
    Select(Spine, 1);
    Modal.Answer(Name("copy.htm"));
    Click(Spine, "mDuplicate");
    Assert.Equal(new[] { "chapter1", "chapter2", "copy", "chapter3" }, Column(Spine, "Chapter"));
    Save();
    Assert.Equal(Entry(BookPath, "OPS/chapter2.htm"), Entry(BookPath, "OPS/copy.htm"));
  }

  [Fact]
  public void ImportRefusesOtherFilesOverwritesAfterOkAndAddsNewChapters()
  {
    Select(Spine, 0);
    // notes.txt is refused and its message is closed. chapter1.htm already exists, and OK on the
    // question overwrites it. extra.htm is new and lands after the selected row 0.
    Modal.Answer(Modal.Choose(NewFile("notes.txt", "plain")), Modal.Click("OK"));
    Click(Spine, "mImport");
    Modal.Answer(Modal.Choose(NewFile("chapter1.htm", string.Format(Xhtml, "Replaced"))), Modal.Click("OK"));
    Click(Spine, "mImport");
    Modal.Answer(Modal.Choose(NewFile("extra.htm", string.Format(Xhtml, "Extra"))));
    Click(Spine, "mImport");
    Assert.Equal(new[] { "chapter1", "extra", "chapter2", "chapter3" }, Column(Spine, "Chapter"));
    Save();
    Assert.Contains("Replaced", Entry(BookPath, "OPS/chapter1.htm"));
    Assert.Contains("Extra", Entry(BookPath, "OPS/extra.htm"));
    Assert.Equal("", Entry(BookPath, "OPS/notes.txt"));
  }

  [Fact]
  public void AddRefusesNoChapterThenAppendsTheEntry()
  {
    // One action serves the add dialog: OK with no row selected is refused and the second queued
    // action closes that message. Then row 2 (chapter3) is chosen with the check box cleared.
    Modal.Answer(f => { Grid(f).ClearSelection(); Modal.Click("OK")(f); Grid(f).Rows[2].Selected = true; Modal.Find<CheckBox>(f).First().Checked = false; Modal.Click("OK")(f); }, Modal.Click("OK"));
    Click(Spine, "mAdd");
    // The fixture's chapter3 is already non-linear, so the new fourth row reads no as well.
    Assert.Equal(new[] { "yes", "yes", "no", "no" }, Column(Spine, "Linear"));
    Assert.Equal(new[] { "chapter1", "chapter2", "chapter3", "chapter3" }, Saved("itemref", "idref"));
  }

  [Fact]
  public void EditChangesChapterAndLinear()
  {
    Select(Spine, 0);
    Modal.Answer(f => { Grid(f).ClearSelection(); Grid(f).Rows[1].Selected = true; Modal.Find<CheckBox>(f).First().Checked = false; Modal.Click("OK")(f); });
    Click(Spine, "mChange");
    Assert.Equal(new[] { "chapter2", "chapter2", "chapter3" }, Column(Spine, "Chapter"));
    Assert.Equal(new[] { "no", "yes", "no" }, Saved("itemref", "linear"));
    ((XmlElement)Grid(Spine).Rows[2].Tag).RemoveAttribute("linear");
    Select(Spine, 2);
    Modal.Answer(Modal.Click("OK"));
    Click(Spine, "mChange");
    Assert.Equal(new[] { "no", "yes", "yes" }, Saved("itemref", "linear"));
  }

  [Fact]
  public void RemoveAsksWhetherTheFileGoesToo()
  {
    Select(Spine, 0);
    // Cancel keeps the row. No drops chapter1 from the manifest but keeps its file. Yes then
    // removes chapter2, by now row 0, together with its file, and Undo restores both.
    Modal.Answer(Modal.Click("Cancel"));
    Click(Spine, "mRemove");
    Modal.Answer(Modal.Click("No"));
    Click(Spine, "mRemove");
    Assert.DoesNotContain("chapter1.htm", Saved("item", "href"));
    Assert.NotEqual("", Entry(BookPath, "OPS/chapter1.htm"));
    Select(Spine, 0);
    Modal.Answer(Modal.Click("Yes"));
    Click(Spine, "mRemove");
    Assert.Equal(new[] { "chapter3" }, Saved("itemref", "idref"));
    Assert.Equal("", Entry(BookPath, "OPS/chapter2.htm"));
    Tool("Undo");
    Assert.Equal(new[] { "chapter2", "chapter3" }, Saved("itemref", "idref"));
    Assert.NotEqual("", Entry(BookPath, "OPS/chapter2.htm"));
  }

  [Fact]
  public void RowOfAMissingFileIsRemovedAfterYesNo()
  {
    XmlElement broken = Editor.Package.Manifest.SpineNode.OwnerDocument.CreateElement("itemref", Editor.Package.Manifest.SpineNode.NamespaceURI);
    broken.SetAttribute("idref", "gone");
    Editor.Package.Manifest.SpineNode.AppendChild(broken);
    // Another page is visited before Spine is read, so the spine page lists the itemref appended
    // by hand, which has no manifest item.
    Page<BasicDialogPage>();
    Assert.Equal("(missing file)", Column(Spine, "Chapter").Last());
    Select(Spine, 3);
    Modal.Answer(Modal.Click("Yes"));
    Click(Spine, "mRemove");
    Assert.Equal(new[] { "chapter1", "chapter2", "chapter3" }, Saved("itemref", "idref"));
  }

  [Fact]
  public void ExportWritesOneFileOrSeveralIntoAFolder()
  {
    string file = Path.Combine(TestHome.Folder, Path.GetRandomFileName() + ".htm");
    Select(Spine, 0);
    Modal.Answer(Modal.Choose(file));
    Click(Spine, "mExport");
    Assert.Contains("Chapter One", File.ReadAllText(file));
    string folder = Path.GetDirectoryName(NewFile("chapter2.htm", "old"));
    // Storing the folder under ExportFolder lets the folder dialog be confirmed without typing a
    // path.
    TELTATRO.AppKit.Dialog.StoreNamedFileDialog(new FolderBrowserDialog { SelectedPath = folder }, "ExportFolder");
    Select(Spine, 1, 2);
    // Several rows export to a folder. The existing chapter2.htm is answered No with the dialog's
    // check box ticked, so it keeps "old" while chapter3.htm is written.
    Modal.Answer(Modal.Choose(null), f => { Modal.Find<CheckBox>(f).First().Checked = true; Modal.Click("No")(f); });
    Click(Spine, "mExport");
    Assert.Equal("old", File.ReadAllText(Path.Combine(folder, "chapter2.htm")));
    Assert.Contains("Chapter Three", File.ReadAllText(Path.Combine(folder, "chapter3.htm")));
  }

  [Fact]
  public void ResourcesOpenImportRemoveAndExport()
  {
    Select(Resources, 0);
    Assert.Contains("font-family", File.ReadAllText(Opened(() => Click(Resources, "mEdit"))));
    string css = NewFile("style.css", "p { }");
    // style.css already exists, and No keeps the book's copy, so the later export still holds
    // font-family. logo.gif is added with media type image/gif.
    Modal.Answer(Modal.Choose(css), Modal.Click("No"));
    Click(Resources, "mNew");
    Modal.Answer(Modal.Choose(NewFile("logo.gif", "GIF89a")));
    Click(Resources, "mNew");
    Assert.Equal(new[] { "style.css", "cover.png", "logo.gif" }, Column(Resources, "Path"));
    Assert.Equal("image/gif", Column(Resources, "MediaType").Last());
    Select(Resources, 1);
    Modal.Answer(Modal.Click("OK"));
    Click(Resources, "mRemove");
    Assert.Equal(new[] { "style.css", "logo.gif" }, Column(Resources, "Path"));
    string file = Path.Combine(TestHome.Folder, Path.GetRandomFileName() + ".css");
    Select(Resources, 0);
    Modal.Answer(Modal.Choose(file));
    Click(Resources, "mExport");
    Assert.Contains("font-family", File.ReadAllText(file));
    Save();
    Assert.Equal("", Entry(BookPath, "OPS/cover.png"));
    Assert.Equal("GIF89a", Entry(BookPath, "OPS/logo.gif"));
    Tool("Undo");
    Assert.Equal(new[] { "style.css", "logo.gif", "cover.png" }.OrderBy(s => s), Column(Resources, "Path").OrderBy(s => s));
    OpenOtherLayout();
    Modal.Answer(Modal.Choose(NewFile("blue.gif", "GIF89a")));
    Click(Resources, "mNew");
    Assert.Equal(new[] { "blue.gif" }, Column(Resources, "Path"));
    Save();
    Assert.Equal("GIF89a", Entry(BookPath, "OEBPS/blue.gif"));
  }
}
