/*
 * Moves among navPoint siblings and parents and reads their label and target, matching by local
 * name so the NCX prefix does not matter.
 */
using System.Xml;

namespace TELTATRO.EpubKit
{
  /// <summary>
  /// Reading and walking NCX navPoints; every member returns null on a null node.
  /// </summary>
  public static class NavPointExtensions
  {
    public static string NavPointTitle(this XmlNode node)
    {
      return Manifest.Child(Manifest.Child(node, "navLabel"), "text")?.InnerText;
    }

    public static string NavPointSource(this XmlNode node)
    {
      return (Manifest.Child(node, "content") as XmlElement)?.GetAttribute("src");
    }

    public static XmlNode PreviousNavPoint(this XmlNode node)
    {
      // Whitespace, comments and other elements between navPoints are skipped.
      for (XmlNode n = node?.PreviousSibling; n != null; n = n.PreviousSibling)
        if (n.LocalName == "navPoint")
          return n;
      return null;
    }

    public static XmlNode NextNavPoint(this XmlNode node)
    {
      for (XmlNode n = node?.NextSibling; n != null; n = n.NextSibling)
        if (n.LocalName == "navPoint")
          return n;
      return null;
    }

    public static XmlNode ParentNavPoint(this XmlNode node)
    {
      XmlNode parent = node?.ParentNode;
      // A top-level navPoint, whose parent is navMap, gives null.
      return parent != null && parent.LocalName == "navPoint" ? parent : null;
    }
  }
}
