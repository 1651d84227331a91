using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.XmlKit
{
  /// <summary>Writes a bag into a node; Undo writes the old values back (removing what did not exist).</summary>
  public class PropertyChange : Change
  {
    readonly XmlNodeWrapper mWrapper;
    readonly PropertyBag mBag;
    PropertyBag mOld;

    public PropertyChange(XmlNodeWrapper wrapper, PropertyBag bag)
    {
      mWrapper = wrapper;
      mBag = bag;
    }

    public override void Do()
    {
      mOld = new PropertyBag();
      foreach (PropertyPath path in mBag.Paths)
        mOld[path] = mWrapper.GetValue(path);
      mWrapper.ReadBag(mBag);
    }

    public override void Undo()
    {
      mWrapper.ReadBag(mOld);
    }
  }

  public enum InsertWhere { AppendChild, After }

  public class InsertXmlNodeChange : Change
  {
    readonly XmlNode mNode, mReference;
    readonly InsertWhere mWhere;

    public InsertXmlNodeChange(XmlNode node, XmlNode reference, InsertWhere where)
    {
      mNode = node;
      mReference = reference;
      mWhere = where;
    }

    public override void Do()
    {
      if (mWhere == InsertWhere.AppendChild)
        mReference.AppendChild(mNode);
      else
        mReference.ParentNode.InsertAfter(mNode, mReference);
    }

    public override void Undo()
    {
      mNode.ParentNode.RemoveChild(mNode);
    }
  }

  /// <summary>Base of the changes that take a node out of its place; Undo puts it back there.</summary>
  public abstract class RestorePlaceXmlNodeChange : Change
  {
    protected readonly XmlNode mNode;
    XmlNode mParent, mNext;

    protected RestorePlaceXmlNodeChange(XmlNode node)
    {
      mNode = node;
    }

    public override void Do()
    {
      if (mNode == null)
        return;
      mParent = mNode.ParentNode;
      mNext = mNode.NextSibling;
      Move(mParent);
    }

    public override void Undo()
    {
      if (mNode != null)
        mParent.InsertBefore(mNode, mNext);
    }

    protected abstract void Move(XmlNode parent);

    /// <summary>The nearest sibling element of the node's name before (dx &lt; 0) or after it.</summary>
    protected XmlNode Sibling(int dx)
    {
      XmlNode s = mNode;
      do
        s = dx < 0 ? s.PreviousSibling : s.NextSibling;
      while (s != null && s.Name != mNode.Name);
      return s;
    }
  }

  /// <summary>Removes a node (a null node: nothing to remove).</summary>
  public class RemoveXmlNodeChange : RestorePlaceXmlNodeChange
  {
    public RemoveXmlNodeChange(XmlNode node) : base(node)
    {
    }

    protected override void Move(XmlNode parent)
    {
      parent.RemoveChild(mNode);
    }
  }

  /// <summary>Moves a node by one among the sibling elements of its name; at the edge nothing moves.</summary>
  public class MoveXmlNodeChange : RestorePlaceXmlNodeChange
  {
    protected readonly int mDx;

    public MoveXmlNodeChange(XmlNode node, int dx) : base(node)
    {
      mDx = dx;
    }

    protected override void Move(XmlNode parent)
    {
      XmlNode target = Sibling(mDx);
      if (target == null)
        return;
      if (mDx < 0)
        parent.InsertBefore(mNode, target);
      else
        parent.InsertAfter(mNode, target);
    }
  }

  /// <summary>-1: out, right after its parent of the same name (navPoint); +1: in, last child of the previous sibling of that name.</summary>
  public class MoveVerticallyXmlNodeChange : MoveXmlNodeChange
  {
    public MoveVerticallyXmlNodeChange(XmlNode node, int dx) : base(node, dx)
    {
    }

    protected override void Move(XmlNode parent)
    {
      XmlNode previous = Sibling(-1);
      if (mDx < 0 && parent.Name == mNode.Name)
        parent.ParentNode.InsertAfter(mNode, parent);
      else if (mDx > 0 && previous != null)
        previous.AppendChild(mNode);
    }
  }
}
