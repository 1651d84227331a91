using System.Linq;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.EpubExplorerKit;
using Xunit;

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
    return string.Join(",", nodes.Cast<TreeNode>().Select(n => n.Text.Substring(0, n.Text.IndexOf(" [")).Split(' ').Last() + (n.Nodes.Count > 0 ? "(" + Shape(n.Nodes) + ")" : "")));
  }

  string Saved()
  {
    Save();
    XmlDocument ncx = Xml(BookPath, "OPS/toc.ncx");
    return string.Join(",", ncx.GetElementsByTagName("navPoint").Cast<XmlElement>().Select(e => e.GetAttribute("id") + ">" + ((XmlElement)e.ParentNode).GetAttribute("id")));
  }

  void Select(string title)
  {
    Tree.SelectedNode = Tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).First(n => n.Text.StartsWith(title));
  }

  [Fact]
  public void OpenTheSelectedEntrysChapter()
  {
    Select("Chapter Two");
    Assert.EndsWith("chapter2.htm", Opened(() => Click(Navigation, "mEdit")));
  }

  [Fact]
  public void UpAndDownMoveAmongSiblingNavPoints()
  {
    Select("Chapter Two");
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
    Modal.Answer(f => { Grid(f).Rows[2].Selected = true; Modal.Find<TextBox>(f).First().Text = "Four"; Modal.Click("OK")(f); });
    Click(Navigation, "mNew");
    Assert.Equal("One(Two),Three,Four", Shape(Tree.Nodes));
    Assert.Equal("Four [chapter3.htm]", Tree.SelectedNode.Text);
    Modal.Answer(f => { Grid(f).ClearSelection(); Grid(f).Rows[0].Selected = true; Modal.Find<TextBox>(f).First().Text = "Fifth"; Modal.Find<TextBox>(f).Last().Text = "part"; Modal.Click("OK")(f); });
    Click(Navigation, "mPick");
    Assert.Equal("Fifth [chapter1.htm]", Tree.SelectedNode.Text);
    Save();
    XmlElement point = Xml(BookPath, "OPS/toc.ncx").GetElementsByTagName("navPoint").Cast<XmlElement>().Last();
    Assert.Equal("part", point.GetAttribute("class"));
    Assert.Equal("Fifth", point.InnerText);
    Tool("Undo");
    Assert.Equal("Four [chapter3.htm]", Tree.SelectedNode.Text);
  }

  [Fact]
  public void RemoveSelectsThePreviousEntryOrTheParent()
  {
    Select("Chapter Two");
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
