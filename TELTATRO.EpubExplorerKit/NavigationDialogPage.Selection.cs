/*
 * Maps the tree selection to its navigation XML node and to the file that node points at; each
 * tree node carries its XmlNode in Tag, so reading and setting the selection both go through that
 * tag.
 */
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.EpubKit;
using TELTATRO.XmlKit;

namespace TELTATRO.EpubExplorerKit
{
    public partial class NavigationDialogPage : Dialog
    {
        public EpubExplorer Editor
        {
            get
            {
                // Null when the calling editor is not an EpubExplorer.
                return CommandRouter.FindEditor(Caller) as EpubExplorer;
            }
        }

        public XmlNode SelectedNode
        {
            get
            {
                if (mTree.SelectedNode == null)
                    return null;

                return mTree.SelectedNode.Tag as XmlNode;
            }
            set
            {
                mTree.SelectNodeWithTag(value);
            }
        }

        public IUrl SelectedRelativeUrl
        {
            get
            {
                XmlNode node = SelectedNode;
                if (node == null)
                    return null;

                // A missing content element yields an empty Url rather than null, so null comes
                // back only when nothing is selected; a navPoint whose content has src="ch1.htm"
                // gives "ch1.htm".
                XmlNode content = node.LookupSimplePath(new PropertyPath("content"));
                string path = "";
                if (content != null)
                    path = content.GetAttributeString("src", "");

                return new Url(path);
            }
        }

        /// <summary>
        /// Paths in the navigation are relative to the book's OPS folder (the OPF's folder), so
        /// "ch1.htm" becomes "OPS/ch1.htm" and is then addressed inside the open zip archive.
        /// </summary>
        public IUrl SelectedUrl
        {
            get
            {
                IUrl file = SelectedRelativeUrl;
                if (file == null)
                    return null;

                file = Editor.Package.ToOPSFile(file);
                file = Editor.CurrentUrl.AddZipFile(file.ToString());
                return file;
            }
        }
    }
}
