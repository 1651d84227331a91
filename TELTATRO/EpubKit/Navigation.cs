/*
 * Holds the NCX XmlDocument shared with EpubPackage and builds navPoints in the navMap's
 * namespace; inserting them is left to the caller.
 */
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.EpubKit
{
  /// <summary>
  /// The NCX of the eBook.
  /// </summary>
  public class Navigation
  {
    readonly XmlDocument mNcx;

    internal Navigation(XmlDocument ncx)
    {
      mNcx = ncx;
    }

    public XmlNode NavMap
    {
      get { return Manifest.Child(mNcx.DocumentElement, "navMap"); }
    }

    /// <summary>
    /// A navPoint with a unique id and the next playOrder, its label and content, not inserted.
    /// </summary>
    public XmlNode Create(string nodeClass, string title, IUrl url)
    {
      int playOrder = 0;
      // The new playOrder is one above the highest numeric playOrder anywhere in the NCX: with 1
      // to 7 present it is 8, with none it is 1; others are not renumbered.
      foreach (XmlElement point in mNcx.SelectNodes("//*[@playOrder]"))
        if (int.TryParse(point.GetAttribute("playOrder"), out int order) && order > playOrder)
          playOrder = order;
      XmlElement navPoint = CreateElement("navPoint");
      navPoint.SetAttribute("class", nodeClass);
      // Ids run navPoint-1, navPoint-2 and so on, skipping any already taken in the NCX.
      navPoint.SetAttribute("id", Manifest.UniqueId(mNcx, "navPoint-"));
      navPoint.SetAttribute("playOrder", (playOrder + 1).ToString());
      XmlElement label = CreateElement("navLabel");
      label.AppendChild(CreateElement("text")).InnerText = title;
      navPoint.AppendChild(label);
      XmlElement content = CreateElement("content");
      content.SetAttribute("src", url.ToString());
      navPoint.AppendChild(content);
      return navPoint;
    }

    XmlElement CreateElement(string name)
    {
      XmlNode navMap = NavMap;
      return mNcx.CreateElement(navMap.Prefix, name, navMap.NamespaceURI);
    }
  }
}
