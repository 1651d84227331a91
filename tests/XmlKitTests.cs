/*
 * Tests the XML change classes and helpers on small in-memory documents. Doc keeps whitespace text
 * nodes, Id finds an element by its id attribute, and Order joins all ids in document order.
 * DoUndo applies a change, runs the checks, undoes it and asserts the whole OuterXml is unchanged,
 * so every undo must also restore whitespace and position.
 */
using System.IO;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using Xunit;

public class XmlKitTests {
  static XmlDocument Doc(string xml) { var d = new XmlDocument { PreserveWhitespace = true }; d.LoadXml(xml); return d; }
  static XmlNode Id(XmlDocument d, string id) { return d.SelectSingleNode("//*[@id='" + id + "']"); }
  static string Order(XmlDocument d) { string s = ""; foreach (XmlNode a in d.SelectNodes("//@id")) s += a.Value; return s; }
  // Runs the change, checks, undoes it and checks the document is as before.
  static void DoUndo(XmlDocument d, Change c, System.Action check) { string before = d.OuterXml; c.Do(); check(); c.Undo(); Assert.Equal(before, d.OuterXml); }

  [Fact] public void PropertyChangeWritesEveryPathKindAndUndoes() {
    var d = Doc("<navPoint xmlns='urn:ncx' xmlns:dc='urn:dc' class='a'><navLabel><text>T</text></navLabel></navPoint>");
    var w = new XmlNodeWrapper(d.DocumentElement);
    Assert.Equal("T", w.GetValue(new PropertyPath("child", "navLabel", "text")));
    // Three path kinds are set. attribute sets class. child with prefix dc creates the element in
    // the namespace bound to dc. path creates content in the default urn:ncx namespace and sets
    // src on it.
    var bag = new PropertyBag();
    bag[new PropertyPath("attribute", "class")] = "b";
    bag[new PropertyPath("child", "dc:title")] = "X";
    bag[new PropertyPath("path", "content", "src")] = "c.htm";
    DoUndo(d, new PropertyChange(w, bag), () => {
      Assert.Equal("b", w.GetValue(new PropertyPath("attribute", "class")));
      Assert.Equal("urn:dc", d.DocumentElement["title", "urn:dc"].NamespaceURI);
      Assert.Equal("X", w.GetValue(new PropertyPath("child", "dc:title")));
      Assert.Equal("c.htm", d.DocumentElement["content", "urn:ncx"].GetAttribute("src"));
      Assert.Equal("c.htm", w.GetValue(new PropertyPath("path", "content", "src")));
    });
    // After undo the content element is gone again, so the path reads null.
    Assert.Null(w.GetValue(new PropertyPath("path", "content", "src")));
  }

  [Fact] public void GetAttributeBoolReadsYesNoTrueFalse() {
    var e = Doc("<i a='yes' b='no' c='true' d='false' e='maybe'/>").DocumentElement;
    Assert.True(e.GetAttributeBool("a", false));
    Assert.False(e.GetAttributeBool("b", true));
    Assert.True(e.GetAttributeBool("c", false));
    Assert.False(e.GetAttributeBool("d", true));
    // With a default of true, an unrecognised value and a missing attribute both give true.
    Assert.True(e.GetAttributeBool("e", true));
    Assert.True(e.GetAttributeBool("none", true));
  }

  [Fact] public void MoveSkipsSiblingsOfOtherNamesAndStopsAtEdges() {
    var d = Doc("<n><p id='a'><l/><c/><p id='b'/> <x/> <p id='c'/></p></n>");
    // The p siblings b and c are separated by whitespace and x, which the move skips. c -1 and b
    // +1 both give acb, while b -1 stops before l and c, and c +1 stops at the end.
    DoUndo(d, new MoveXmlNodeChange(Id(d, "c"), -1), () => Assert.Equal("acb", Order(d)));
    DoUndo(d, new MoveXmlNodeChange(Id(d, "b"), +1), () => Assert.Equal("acb", Order(d)));
    DoUndo(d, new MoveXmlNodeChange(Id(d, "b"), -1), () => Assert.Equal("abc", Order(d)));
    DoUndo(d, new MoveXmlNodeChange(Id(d, "c"), +1), () => Assert.Equal("abc", Order(d)));
  }

  [Fact] public void MoveVerticallyOutAndIn() {
    var d = Doc("<n><p id='a'><l/><p id='b'/><p id='x'/></p><p id='c'/></n>");
    // -1 moves b out of a to just after a, so the ids read a,x,b,c. +1 moves c into its previous
    // sibling a as the last child. a at the top level, and b with no earlier p sibling, stay where
    // they are.
    DoUndo(d, new MoveVerticallyXmlNodeChange(Id(d, "b"), -1), () => {
      Assert.Equal("n", Id(d, "b").ParentNode.Name);
      Assert.Equal("axbc", Order(d));
    });
    DoUndo(d, new MoveVerticallyXmlNodeChange(Id(d, "c"), +1), () => {
      Assert.Same(Id(d, "a"), Id(d, "c").ParentNode);
      Assert.Equal("abxc", Order(d));
    });
    DoUndo(d, new MoveVerticallyXmlNodeChange(Id(d, "a"), -1), () => Assert.Equal("n", Id(d, "a").ParentNode.Name));
    DoUndo(d, new MoveVerticallyXmlNodeChange(Id(d, "b"), +1), () => Assert.Same(Id(d, "a"), Id(d, "b").ParentNode));
  }

  [Fact] public void RemoveUndoRestoresPosition() {
    var d = Doc("<n><p id='a'/> <p id='b'/></n>");
    DoUndo(d, new RemoveXmlNodeChange(Id(d, "a")), () => Assert.Equal("b", Order(d)));
    // A change on null does nothing, and undoing it leaves the document the same.
    DoUndo(d, new RemoveXmlNodeChange(null), () => { });
  }

  [Fact] public void GetFileTypeTellsXhtml() {
    string f = Path.GetTempFileName();
    File.WriteAllText(f, "<!DOCTYPE html PUBLIC '-//W3C//DTD XHTML 1.1//EN' 'http://invalid.invalid/x.dtd'><html xmlns='http://www.w3.org/1999/xhtml'/>");
    Assert.Equal(KnownXmlFileType.Xhtml, XmlDocumentWrapper.GetFileType(new Url(f)));
    File.WriteAllText(f, "<package/>");
    Assert.Equal(KnownXmlFileType.Xml, XmlDocumentWrapper.GetFileType(new Url(f)));
    File.WriteAllText(f, "plain text");
    Assert.Equal(KnownXmlFileType.Unknown, XmlDocumentWrapper.GetFileType(new Url(f)));
    File.Delete(f);
  }
}
