/*
 * Wraps the OPF XmlDocument shared with EpubPackage and answers lookups by scanning the manifest
 * items each time, so changes made through the package are seen at once. New elements take the
 * prefix and namespace of their container so they stay in the OPF namespace.
 */
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.EpubKit
{
  /// <summary>
  /// The manifest and spine of the OPF; hrefs are relative to the OPS folder.
  /// </summary>
  public class Manifest
  {
    readonly XmlDocument mOpf;

    internal Manifest(XmlDocument opf)
    {
      mOpf = opf;
    }

    public XmlNode ManifestNode
    {
      get { return Child("manifest"); }
    }

    public XmlNode SpineNode
    {
      get { return Child("spine"); }
    }

    internal XmlNode Child(string name)
    {
      return Child(mOpf.DocumentElement, name);
    }

    /// <summary>The first child of the node with that local name; null for none or a null node.</summary>
    internal static XmlNode Child(XmlNode node, string name)
    {
      // Matching by local name ignores namespace and prefix.
      if (node != null)
        foreach (XmlNode child in node.ChildNodes)
          if (child.LocalName == name)
            return child;
      return null;
    }

    XmlElement Find(string attribute, string value)
    {
      foreach (XmlNode node in ManifestNode.ChildNodes)
        if (node is XmlElement item && item.LocalName == "item" && item.GetAttribute(attribute) == value)
          return item;
      return null;
    }

    public IUrl LookupUrl(string id)
    {
      XmlElement item = Find("id", id);
      return item == null ? null : new Url(item.GetAttribute("href"));
    }

    public string LookupId(IUrl relative)
    {
      XmlElement item = (XmlElement)LookupManifestEntry(relative);
      return item?.GetAttribute("id");
    }

    public XmlNode LookupManifestEntry(IUrl relative)
    {
      return relative == null ? null : Find("href", relative.ToString());
    }

    public XmlNode CreateSpineEntry()
    {
      XmlNode spine = SpineNode;
      return mOpf.CreateElement(spine.Prefix, "itemref", spine.NamespaceURI);
    }

    /// <summary>A new manifest item with a unique id, not inserted.</summary>
    internal XmlElement CreateItem(string href, string mediaType)
    {
      XmlNode manifest = ManifestNode;
      XmlElement item = mOpf.CreateElement(manifest.Prefix, "item", manifest.NamespaceURI);
      item.SetAttribute("id", UniqueId(mOpf, "item"));
      item.SetAttribute("href", href);
      item.SetAttribute("media-type", mediaType);
      return item;
    }

    internal static string UniqueId(XmlDocument doc, string prefix)
    {
      int n = 1;
      // Counts up from 1 over ids anywhere in the document, not only the manifest: with item1 and
      // item2 taken, item3 is returned.
      while (doc.SelectSingleNode("//*[@id='" + prefix + n + "']") != null)
        n++;
      return prefix + n;
    }
  }
}
