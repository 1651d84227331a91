using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
  /// <summary>
  /// Reads and writes values of a node by PropertyPath: ("attribute", a), ("child", e1, e2..) the
  /// text of that element, ("path", e1.., a) an attribute of that element. Elements are made on write.
  /// </summary>
  public class XmlNodeWrapper
  {
    public XmlNodeWrapper(XmlNode node)
    {
      Node = node;
    }

    public XmlNode Node { get; private set; }

    public string GetValue(PropertyPath path)
    {
      XmlNode target = Find(path, false);
      if (target == null)
        return null;
      return target is XmlAttribute ? target.Value : target.InnerText;
    }

    /// <summary>Writes every value of the bag into the node; a null value removes the attribute or element.</summary>
    public void ReadBag(PropertyBag bag)
    {
      foreach (var pair in bag)
      {
        XmlNode target = Find(pair.Key, pair.Value != null);
        if (target == null)
          continue;
        if (pair.Value != null)
        {
          target.InnerText = pair.Value.ToString();
          continue;
        }
        XmlAttribute attribute = target as XmlAttribute;
        XmlNode parent = attribute != null ? attribute.OwnerElement : target.ParentNode;
        if (attribute != null)
          attribute.OwnerElement.RemoveAttributeNode(attribute);
        else
          parent.RemoveChild(target);
        // elements of the path left empty go too, so undoing a write removes the elements it made
        while (parent != Node && !parent.HasChildNodes && parent.Attributes.Count == 0)
        {
          XmlNode up = parent.ParentNode;
          up.RemoveChild(parent);
          parent = up;
        }
      }
    }

    public static string GetAttributeString(XmlNode node, string name, string defValue)
    {
      XmlAttribute attribute = node.Attributes?[name];
      return attribute == null ? defValue : attribute.Value;
    }

    XmlNode Find(PropertyPath path, bool create)
    {
      string[] parts = path.Parts;
      int end = parts[0] == "child" ? parts.Length : parts.Length - 1;
      XmlNode node = Node;
      for (int i = 1; i < end && node != null; i++)
        node = Child(node, parts[i], create);
      if (node == null || parts[0] == "child")
        return node;
      string name = parts[parts.Length - 1];
      XmlAttribute attribute = node.Attributes[name];
      if (attribute == null && create)
        attribute = node.Attributes.Append(node.OwnerDocument.CreateAttribute(name));
      return attribute;
    }

    // "dc:title" is looked up in the namespace the node has for "dc"; an unprefixed name in the parent's.
    static XmlNode Child(XmlNode parent, string name, bool create)
    {
      int colon = name.IndexOf(':');
      string ns = colon < 0 ? parent.NamespaceURI : parent.GetNamespaceOfPrefix(name.Substring(0, colon));
      string local = name.Substring(colon + 1);
      foreach (XmlNode child in parent.ChildNodes)
        if (child is XmlElement && (child.Name == name || child.LocalName == local && child.NamespaceURI == ns))
          return child;
      return create ? parent.AppendChild(parent.OwnerDocument.CreateElement(name, ns)) : null;
    }
  }

  public static class XmlNodeExtensions
  {
    /// <summary>Follows the child elements named by the path's parts; null when one is absent.</summary>
    public static XmlNode LookupSimplePath(this XmlNode node, PropertyPath elementNames)
    {
      foreach (string name in elementNames.Parts)
        if (node != null)
          node = node[name];
      return node;
    }

    public static string GetAttributeString(this XmlNode node, string name, string defValue)
    {
      return XmlNodeWrapper.GetAttributeString(node, name, defValue);
    }

    /// <summary>Reads yes/no and true/false; anything else gives defValue.</summary>
    public static bool GetAttributeBool(this XmlNode node, string name, bool defValue)
    {
      switch (node.GetAttributeString(name, null))
      {
        case "yes":
        case "true":
          return true;
        case "no":
        case "false":
          return false;
      }
      return defValue;
    }
  }
}
