/*
 * Drives the eBook explorer window over a copy of the sample book through its tabs, grid buttons
 * and toolbar, checking results both in the pages and in the entries of the book file on disk.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.EpubExplorerKit;
using Xunit;

public class EpubExplorerTests : BookTests
{
  TextBox TitleBox
  {
    get { return Modal.Find<TextBox>(Page<BasicDialogPage>()).First(); }
  }

  void SetTitle(string title)
  {
    TitleBox.Text = title;
    // Validating the page is what commits the typed title as an edit.
    Page<BasicDialogPage>().ValidateChildren();
  }

  [Fact]
  public void OpenShowsTheBookInATemporaryCopy()
  {
    Assert.Contains("eBook", Editor.Text);
    Assert.Contains(Path.GetFileName(BookPath), Editor.Text);
    Assert.Equal(new[] { "Basic", "Spine", "Navigation", "Resources" }, Tabs.TabPages.Cast<TabPage>().Select(t => t.Text));
    Assert.Equal(0, Tabs.SelectedIndex);
    byte[] before = File.ReadAllBytes(BookPath);
    SetTitle("Changed");
    // After an edit the editor works on a copy: CurrentUrl no longer points at the book, and the
    // file's bytes stay unchanged until saved.
    Assert.NotEqual(new Url(BookPath), Editor.CurrentUrl);
    Assert.Equal(before, File.ReadAllBytes(BookPath));
  }

  [Fact]
  public void ReadOnlyBookDisablesEditing()
  {
    string path = Path.Combine(TestHome.Folder, Path.GetRandomFileName() + ".epub");
    File.Copy(BookPath, path);
    File.SetAttributes(path, FileAttributes.ReadOnly);
    Dispose();
    Editor = Start(path);
    // Read-only books disable the editing buttons, yet opening a chapter still works, its text
    // window cannot save, and Save As to a new path is allowed and switches the caption.
    Assert.True(Editor.ReadOnly);
    Assert.True(TitleBox.ReadOnly);
    SpineDialogPage spine = Page<SpineDialogPage>();
    Select(spine, 1);
    foreach (string name in new[] { "mUp", "mDown", "mNew", "mRemove", "mChange", "mAdd", "mDuplicate", "mImport" })
      Assert.False(Button(spine, name).Enabled, name);
    Assert.True(Button(spine, "mEdit").Enabled);
    Click(spine, "mEditText");
    Form window = Application.OpenForms.Cast<Form>().Last();
    Assert.False(Modal.Find<ToolStrip>(window).First().Items[0].Enabled);
    window.Close();
    string copy = Path.Combine(TestHome.Folder, Path.GetRandomFileName() + ".epub");
    Modal.Answer(Modal.Choose(copy));
    Tool("Save As...");
    Assert.Contains("A Sample Book", Entry(copy, "OPS/content.opf"));
    Assert.Contains(Path.GetFileName(copy), Editor.Text);
  }

  [Fact]
  public void BasicPageEditsTheMetadataUndoablyAndSaveWritesIt()
  {
    Assert.Equal(new[] { "A Sample Book", "Ann Author", "en" }, Modal.Find<TextBox>(Page<BasicDialogPage>()).Select(b => b.Text));
    SetTitle("New Title");
    Tool("Undo");
    Assert.Equal("A Sample Book", TitleBox.Text);
    Tool("Redo");
    Assert.Equal("New Title", TitleBox.Text);
    // A folder in place of the book makes Save fail; after answering the error and removing the
    // folder, a second save still writes the pending title, so a failed save keeps the edits.
    File.Delete(BookPath);
    Directory.CreateDirectory(BookPath);
    Modal.Answer(Modal.Click("OK"));
    Save();
    Directory.Delete(BookPath);
    Editor.Save();
    Assert.Contains("<dc:title>New Title</dc:title>", Entry(BookPath, "OPS/content.opf"));
  }

  [Fact]
  public void SaveAsAndSaveCopyToWriteValidBooks()
  {
    string copy = Path.Combine(TestHome.Folder, Path.GetRandomFileName() + ".epub");
    string other = Path.Combine(TestHome.Folder, Path.GetRandomFileName() + ".epub");
    SetTitle("Copied");
    Modal.Answer(Modal.Choose(copy));
    // Save Copy To writes the copy but keeps the editor on the original; Save As switches, so the
    // next Save goes to the new file and leaves the original untouched.
    Tool("Save Copy To...");
    Assert.Contains("Copied", Entry(copy, "OPS/content.opf"));
    Assert.Contains(Path.GetFileName(BookPath), Editor.Text);
    Modal.Answer(Modal.Choose(other));
    Tool("Save As...");
    Assert.Contains("Copied", Entry(other, "OPS/content.opf"));
    Assert.Contains(Path.GetFileName(other), Editor.Text);
    SetTitle("Later");
    Save();
    Assert.Contains("Later", Entry(other, "OPS/content.opf"));
    Assert.Contains("A Sample Book", Entry(BookPath, "OPS/content.opf"));
    Dispose();
    Editor = Start(other);
    Assert.Equal("Later", TitleBox.Text);
  }

  [Fact]
  public void OpenAsTextSavesIntoTheBookAndOpenExtracts()
  {
    SpineDialogPage spine = Page<SpineDialogPage>();
    Select(spine, 0);
    // mEdit extracts the chapter and hands it to the opener; mEditText's window saves back into
    // the book, which reaches disk only with the book's Save.
    string opened = Opened(() => Click(spine, "mEdit"));
    Assert.EndsWith("chapter1.htm", opened);
    Assert.Contains("Chapter One", File.ReadAllText(opened));
    Click(spine, "mEditText");
    Form window = Application.OpenForms.Cast<Form>().Last();
    TextBox text = Modal.Find<TextBox>(window).First();
    Assert.Contains("Chapter One", text.Text);
    text.Text = text.Text.Replace("Chapter One", "First Chapter");
    SaveTextWindow(window);
    window.Close();
    Save();
    Assert.Contains("First Chapter", Entry(BookPath, "OPS/chapter1.htm"));
  }

  static void SaveTextWindow(Form window)
  {
    // Save may be a button or a toolbar item; a mnemonic ampersand is ignored when matching.
    Button save = Modal.Find<Button>(window).FirstOrDefault(b => b.Text.Replace("&", "") == "Save");
    if (save != null)
      save.PerformClick();
    else
      Modal.Find<ToolStrip>(window).SelectMany(s => s.Items.Cast<ToolStripItem>()).First(i => i.Text.Replace("&", "") == "Save").PerformClick();
  }

  [Fact]
  public void SendToReaderHandsTheBookAsItStands()
  {
    SetTitle("Sent");
    // The handed book already holds the unsaved title.
    string sent = Opened(() => Tool("Send to eBook reader"));
    Assert.EndsWith(".epub", sent);
    Assert.Contains("Sent", Entry(sent, "OPS/content.opf"));
  }

  [Fact]
  public void PagesListTheirRows()
  {
    SpineDialogPage spine = Page<SpineDialogPage>();
    Assert.Equal(new[] { "chapter1", "chapter2", "chapter3" }, Column(spine, "Chapter"));
    Assert.Equal(new[] { "yes", "yes", "no" }, Column(spine, "Linear"));
    TreeView tree = Modal.Find<TreeView>(Page<NavigationDialogPage>()).First();
    Assert.Equal("Chapter One [chapter1.htm]", tree.Nodes[0].Text);
    Assert.Equal("Chapter Two [chapter2.htm]", tree.Nodes[0].Nodes[0].Text);
    Assert.Equal(new[] { "style.css", "cover.png" }, Column(Page<ResourcesDialogPage>(), "Path"));
    // In the other layout every grid cell must be at least as wide as its text measured in the
    // grid's font.
    OpenOtherLayout();
    DataGridView grid = Grid(Page<SpineDialogPage>());
    foreach (DataGridViewCell cell in grid.Rows.Cast<DataGridViewRow>().SelectMany(r => r.Cells.Cast<DataGridViewCell>()))
      Assert.True(cell.Size.Width >= TextRenderer.MeasureText(cell.Value + "", grid.Font).Width, cell.Value + "");
  }
}
