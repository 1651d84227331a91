/*
 * Drives the navigation page on a book whose contents start as One with child Two, then Three.
 * Tests select a tree node, press the page's buttons and answer queued dialogs. Results are read
 * as Shape's compact tree string or, after saving, as Saved's list of navPoint ids paired with
 * their parents' ids from OPS/toc.ncx. Most tests end with Undo and check that the earlier tree
 * comes back.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.EpubExplorerKit;
using Xunit;
using Application = System.Windows.Forms.Application;

public class NavigationPageTests : BookTests
{
  NavigationDialogPage Navigation
  {
    get { return Page<NavigationDialogPage>(); }
  }

  TreeView Tree
  {
    get { return Modal.Find<TreeView>(Navigation).First(); }
  }

  /// <summary>The tree as text: "title" per node, children in brackets.</summary>
  string Shape(TreeNodeCollection nodes)
  {
    // Keeps the last word before " [", so "Chapter Two [chapter2.htm]" gives "Two". A node text
    // without " [" makes IndexOf return -1 and Substring throw.
    return string.Join(",", nodes.Cast<TreeNode>().Select(n => n.Text.Substring(0, n.Text.IndexOf(" [")).Split(' ').Last() + (n.Nodes.Count > 0 ? "(" + Shape(n.Nodes) + ")" : "")));
  }

  string Saved()
  {
    Save();
    XmlDocument ncx = Xml(BookPath, "OPS/toc.ncx");
    // Points come in document order as id>parent id. A top-level point's parent adds no id here,
    // so the tests expect "nav1>" for One.
    return string.Join(",", ncx.GetElementsByTagName("navPoint").Cast<XmlElement>().Select(e => e.GetAttribute("id") + ">" + ((XmlElement)e.ParentNode).GetAttribute("id")));
  }

  void Select(string title)
  {
    // Looks only at top-level nodes and their direct children. First throws when no node's text
    // starts with the title.
    Tree.SelectedNode = Tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).First(n => n.Text.StartsWith(title));
  }

  [Fact]
  public void OpenTheSelectedEntrysChapter()
  {
    Select("Chapter Two");
    Assert.EndsWith("chapter2.htm", Opened(() => Click(Navigation, "mEdit")));
    OpenOtherLayout();
    Select("Start");
    Assert.Contains("<h1 id=\"s1\">", File.ReadAllText(Opened(() => Click(Navigation, "mEdit"))));
    Click(Navigation, "mEditText");
    Form text = Application.OpenForms.Cast<Form>().Last();
    Assert.Equal("ch1.xhtml", text.Text);
    text.Close();
  }

  [Fact]
  public void UpAndDownMoveAmongSiblingNavPoints()
  {
    Select("Chapter Two");
    // Two is One's only child, so it has no sibling to move past and neither move is offered.
    Assert.False(Button(Navigation, "mUp").Enabled);
    Assert.False(Button(Navigation, "mDown").Enabled);
    Select("Chapter Three");
    Click(Navigation, "mUp");
    Assert.Equal("Three,One(Two)", Shape(Tree.Nodes));
    Assert.StartsWith("Chapter Three", Tree.SelectedNode.Text);
    Tool("Undo");
    Assert.Equal("One(Two),Three", Shape(Tree.Nodes));
  }

  [Fact]
  public void OutdentAndIndent()
  {
    Select("Chapter Two");
    // Outdent puts Two after its old parent One. Indent then nests Three under its previous
    // sibling Two, which the saved nav3>nav2 confirms.
    Click(Navigation, "mLeft");
    Assert.Equal("One,Two,Three", Shape(Tree.Nodes));
    Select("Chapter Three");
    Click(Navigation, "mRight");
    Assert.Equal("One,Two(Three)", Shape(Tree.Nodes));
    Assert.Equal("nav1>,nav2>,nav3>nav2", Saved());
    Tool("Undo");
    Tool("Undo");
    Assert.Equal("One(Two),Three", Shape(Tree.Nodes));
  }

  [Fact]
  public void NewAppendsAtTopLevelAndEditChangesTitleChapterAndClass()
  {
    Select("Chapter Two");
    // Queued before the click, this answer retitles Two in the pick dialog. The next answer serves
    // mNew with grid row 2 (chapter3) and the title Four.
    Modal.Answer(f => { Modal.Find<TextBox>(f).First().Text = "Part Two"; Modal.Click("OK")(f); });
    Click(Navigation, "mPick");
    Modal.Answer(f => { Grid(f).Rows[2].Selected = true; Modal.Find<TextBox>(f).First().Text = "Four"; Modal.Click("OK")(f); });
    Click(Navigation, "mNew");
    Assert.Equal("One(Two),Three,Four", Shape(Tree.Nodes));
    Assert.Equal("Four [chapter3.htm]", Tree.SelectedNode.Text);
    Modal.Answer(f => { Grid(f).ClearSelection(); Grid(f).Rows[0].Selected = true; Modal.Find<TextBox>(f).First().Text = "Fifth"; Modal.Find<TextBox>(f).Last().Text = "part"; Modal.Click("OK")(f); });
    Click(Navigation, "mPick");
    Assert.Equal("Fifth [chapter1.htm]", Tree.SelectedNode.Text);
    Save();
    XmlElement[] points = Xml(BookPath, "OPS/toc.ncx").GetElementsByTagName("navPoint").Cast<XmlElement>().ToArray();
    Assert.Equal("Part Two section", points[1].InnerText + " " + points[1].GetAttribute("class"));
    XmlElement point = points.Last();
    Assert.Equal("part", point.GetAttribute("class"));
    Assert.Equal("Fifth", point.InnerText);
    Tool("Undo");
    Assert.Equal("Four [chapter3.htm]", Tree.SelectedNode.Text);
  }

  [Fact]
  public void RemoveSelectsThePreviousEntryOrTheParent()
  {
    Select("Chapter Two");
    // Two has no earlier sibling, so its parent One is selected. Three's previous sibling is One
    // as well.
    Click(Navigation, "mRemove");
    Assert.StartsWith("Chapter One", Tree.SelectedNode.Text);
    Select("Chapter Three");
    Click(Navigation, "mRemove");
    Assert.StartsWith("Chapter One", Tree.SelectedNode.Text);
    Assert.Equal("nav1>", Saved());
    Tool("Undo");
    Assert.Equal("One,Three", Shape(Tree.Nodes));
  }
}
