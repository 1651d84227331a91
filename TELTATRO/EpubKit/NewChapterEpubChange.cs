/*
 * Writes the chapter bytes through AddNonManifestFile and inserts its own xhtml manifest item and
 * spine itemref, so no item is derived from the file extension. Do may run again after Undo.
 */
using System.IO;
using System.Xml;
using TELTATRO.CoreKit;

namespace TELTATRO.EpubKit
{
  /// <summary>
  /// Adds a chapter: its file in the OPS folder, an xhtml manifest item and a spine itemref
  /// after spine row index (-1 or past the end: appended).
  /// </summary>
  public class NewChapterEpubChange : EpubChange
  {
    readonly IUrl mName;
    readonly byte[] mData;
    readonly int mIndex;
    XmlElement mItem;
    XmlElement mItemRef;

    public NewChapterEpubChange(EpubPackage package, IUrl name, Stream stream, int index)
      : base(package)
    {
      mName = name;
      mIndex = index;
      MemoryStream data = new MemoryStream();
      stream.CopyTo(data);
      // The bytes are copied once so every Do writes the same content.
      mData = data.ToArray();
    }

    public override void Do()
    {
      Manifest manifest = Package.Manifest;
      Package.AddNonManifestFile(Package.ToOPSFile(mName), new MemoryStream(mData));
      // Item and itemref are made on the first Do only; a redo reinserts the same elements,
      // keeping the id the itemref names.
      if (mItem == null)
      {
        mItem = manifest.CreateItem(mName.ToString(), "application/xhtml+xml");
        mItemRef = (XmlElement)manifest.CreateSpineEntry();
        mItemRef.SetAttribute("idref", mItem.GetAttribute("id"));
      }
      manifest.ManifestNode.AppendChild(mItem);
      XmlNode spine = manifest.SpineNode;
      XmlNode row = null;
      int index = mIndex;
      // Itemrefs are counted from 0: with index 2 the chapter follows the third itemref; -1 never
      // reaches 0, so it is appended.
      foreach (XmlNode node in spine.ChildNodes)
        if (node.LocalName == "itemref" && index-- == 0)
          row = node;
      if (row == null)
        spine.AppendChild(mItemRef);
      else
        spine.InsertAfter(mItemRef, row);
    }

    public override void Undo()
    {
      // Undo bypasses DeleteFile, so no removed item is remembered; it needs a prior Do.
      Package.DeleteNonManifestFile(Package.ToOPSFile(mName));
      mItem.ParentNode.RemoveChild(mItem);
      mItemRef.ParentNode.RemoveChild(mItemRef);
    }
  }
}
