/*
 * Shows the book's navigation map as a tree and edits it; each button builds an undoable Operation
 * with this page as its SourceControl. After such an operation is done or undone, the page
 * rebuilds the whole tree from the XML and reselects the node the operation names, because the
 * tree nodes hold the XmlNode objects in their Tag. Operations from other sources do not reload
 * the tree here, but it is also rebuilt each time the dialog is activated. OnUpdateUI enables the
 * buttons from the current selection and ReadOnly.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.EpubKit;
using TELTATRO.XmlKit;

namespace TELTATRO.EpubExplorerKit
{
    public partial class NavigationDialogPage : Dialog
    {
        public NavigationDialogPage() 
        {
            InitializeComponent();
        }

        public override void InitLocalizedStrings()
        {
            base.InitLocalizedStrings();
            mEdit.Text = S.Get("Open");
            mEditText.Text = S.Get("Open as Text");
            mNew.Text = S.Get("New...");
            mDown.Text = S.Get("Down");
            mUp.Text = S.Get("Up");
            mLeft.Text = S.Get("<<");
            mRight.Text = S.Get(">>");
            mPick.Text = S.Get("Edit...");
            mRemove.Text = S.Get("Remove");
            Text = S.Get("Navigation");
        }

        /// <summary>
        /// Prefills the chapter dialog from the selected navPoint; when the node has no class
        /// attribute, the dialog's own default class is kept.
        /// </summary>
        protected void RunPickDialog()
        {
            XmlNode navnode = SelectedNode;
            using (SelectChapterDialog dlg = new SelectChapterDialog())
            {
                dlg.ChapterTitle = navnode.NavPointTitle();
                dlg.NodeClass = navnode.GetAttributeString("class", dlg.NodeClass);
                dlg.SelectedRelativeUrl = SelectedRelativeUrl;
                DialogResult r = dlg.Run(this);
                if (r == DialogResult.Cancel)
                    return;

                Operation op = Editor.StartOperation(S.Get("Edit Entry"));
                // All three edits (content src, label text and class attribute) go into one
                // PropertyChange, so a single undo restores them together, and the selection stays
                // on the same node both ways.
                PropertyBag bag = new PropertyBag();
                bag[new PropertyPath ("path", "content", "src")] = dlg.SelectedRelativeUrl.ToString();
                bag [new PropertyPath ("child", "navLabel", "text")] = dlg.ChapterTitle;
                bag [new PropertyPath ("attribute", "class")] = dlg.NodeClass;

                PropertyChange change = new PropertyChange(
                    new XmlNodeWrapper(navnode),bag);

                op.SourceControl = this;
                op.SelectionAfterDo = navnode;
                op.SelectionAfterUndo = navnode;
                op.AddChange(change);
                op.TryRunWithUI();
            }
        }

        protected void RunNewDialog()
        {
            using (SelectChapterDialog dlg = new SelectChapterDialog())
            {
                DialogResult r = dlg.Run(this);
                if (r == DialogResult.Cancel)
                    return;

                // The node is built before the operation starts, and the change appends it as the
                // last top-level entry of the NavMap.
                XmlNode navnode = Editor.Package.Navigation.Create(dlg.NodeClass, dlg.ChapterTitle, dlg.SelectedRelativeUrl);

                Operation op = Editor.StartOperation(S.Get("New Entry"));

                InsertXmlNodeChange change = new InsertXmlNodeChange(navnode, Editor.Package.Navigation.NavMap, InsertWhere.AppendChild);

                op.SourceControl = this;
                op.SelectionAfterDo = navnode;
                op.SelectionAfterUndo = navnode;
                op.AddChange(change);
                op.TryRunWithUI();
            }
        }

        protected void RunRemoveOperation()
        {
            XmlNode node = SelectedNode;

            Operation op = Editor.StartOperation(S.Get("Remove Entry"));

            RemoveXmlNodeChange change = new RemoveXmlNodeChange(node);
            op.AddChange(change);

            op.SourceControl = this;
            // After removal the selection moves to the previous sibling navPoint, or to the parent
            // when the removed node was first; undo reselects the removed node.
            op.SelectionAfterDo = node.PreviousNavPoint();
            op.SelectionAfterUndo = node;

            if(op.SelectionAfterDo == null)
                op.SelectionAfterDo = node.ParentNode;

            op.TryRunWithUI();
        }

        /// <summary>
        /// Only navPoint children become tree nodes, and other children of the map are skipped;
        /// clearing first makes each load a full replacement.
        /// </summary>
        protected void LoadTree()
        {
            mTree.Nodes.Clear();
            
            foreach (XmlNode node in Editor.Package.Navigation.NavMap.ChildNodes)
            {
                if(node.Name != "navPoint")
                    continue;

                TreeNode tnode = new TreeNode();
                LoadNode(tnode, node);
                mTree.Nodes.Add(tnode);
            }
        }

        /// <summary>
        /// dx is -1 for Up and +1 for Down. The same XmlNode is the selection after do and after
        /// undo, so it is selected again once the tree is rebuilt.
        /// </summary>
        protected void RunMoveOperation(int dx)
        {
            Operation op = Editor.StartOperation(S.Get("Move Node"));

            var change = new MoveXmlNodeChange(SelectedNode, dx);

            op.SourceControl = this;
            op.SelectionAfterDo = SelectedNode;
            op.SelectionAfterUndo = SelectedNode;
            op.AddChange(change);
            op.TryRunWithUI();
        }

        /// <summary>
        /// dx is -1 for the &lt;&lt; button and +1 for &gt;&gt;; OnUpdateUI enables these only when
        /// the node has a parent navPoint or a previous sibling navPoint, respectively.
        /// </summary>
        protected void RunMoveVerticallyOperation(int dx)
        {
            Operation op = Editor.StartOperation(S.Get("Move Node"));

            var change = new MoveVerticallyXmlNodeChange(SelectedNode, dx);

            op.SourceControl = this;
            op.SelectionAfterDo = SelectedNode;
            op.SelectionAfterUndo = SelectedNode;
            op.AddChange(change);
            op.TryRunWithUI();
        }

        /// <summary>
        /// Builds the label as title then source, e.g. "Chapter 1 [ch1.htm]", then recurses into
        /// navPoint children so the tree mirrors the nesting of the map.
        /// </summary>
        protected void LoadNode(TreeNode tnode, XmlNode node)
        {
            string source = node.NavPointSource();
            string title = node.NavPointTitle();

            tnode.Tag = node;
            tnode.Text = string.Format("{0} [{1}]", title, source);
            foreach (XmlNode child in node.ChildNodes)
            {
                if(child.Name != "navPoint")
                    continue;

                TreeNode ctnode = new TreeNode();
                LoadNode(ctnode, child);
                tnode.Nodes.Add(ctnode);
            }
        }

        /// <summary>
        /// Reloading is needed because the change edited the XML that the tree mirrors; the
        /// SelectedNode setter then finds the tree node whose Tag is the chosen XmlNode.
        /// </summary>
        public override void OnAfterDoOperation(Operation op)
        {
            base.OnAfterDoOperation(op);

            if (op.SourceControl == this)
            {
                LoadTree();
                SelectedNode = op.SelectionAfterDo as XmlNode;
            }
        }

        public override void OnAfterUndoOperation(Operation op)
        {
            base.OnAfterUndoOperation(op);
            if (op.SourceControl == this)
            {
                LoadTree();
                SelectedNode = op.SelectionAfterUndo as XmlNode;
            }
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }

        /// <summary>
        /// Each handled button returns true, and other controls go to the base class. Open and Open
        /// as Text pass the same archive url, the latter marked to open as text.
        /// </summary>
        protected override bool OnControlClicked(Control c)
        {
            if (c == mEdit)
            {
                IUrl file = SelectedUrl;
                CommandRouter.TryInvoke(Editor, this, new FileOpenThisFileCommand(file));
                return true;  
            }

            if (c == mEditText)
            {
                IUrl file = SelectedUrl;
                Url url = file.ToUrl();
                url.OpenAs = "text";
                CommandRouter.TryInvoke(Editor, this, new FileOpenThisFileCommand(url));
                return true;
            }

            if (c == mUp)
            {
                RunMoveOperation(-1);
                return true;
            }
            
            if (c == mDown)
            {
                RunMoveOperation(+1);
                return true;
            }

            if (c == mLeft)
            {
                RunMoveVerticallyOperation(-1);
                return true;
            }

            if (c == mRight)
            {
                RunMoveVerticallyOperation(+1);
                return true;
            }

            if (c == mPick)
            {
                RunPickDialog();
                return true;
            }

            if (c == mNew)
            {
                RunNewDialog();
                return true;
            }
           
            if (c == mRemove)
            {
                RunRemoveOperation();
                return true;
            }

            return base.OnControlClicked(c);
        }

        protected override void OnDialogActivated(EventArgs e)
        {
            base.OnDialogActivated(e);
            LoadTree();
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
            // Double-click opens the edit dialog, but only when a tree node is actually selected
            // and the page is writable.
            mTree.NodeMouseDoubleClick += (object sender, TreeNodeMouseClickEventArgs args) =>
                {
                    if(SelectedNode == null || ReadOnly)
                        return;

                    OnControlClicked(mPick);
                };
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }

        protected override void OnUpdateUI(Control c)
        {
            base.OnUpdateUI(c);

            // When no node is selected SelectedUrl is null, so file != null implies a selected
            // node and short-circuits before PreviousNavPoint and the other lookups could run on
            // null.
            IUrl file = SelectedUrl;
            XmlNode node = SelectedNode;

            // Up needs a previous sibling navPoint and Down a next one; << needs a parent navPoint
            // and >> a previous sibling navPoint.
            mUp.Enabled = file != null && !ReadOnly && node.PreviousNavPoint() != null;
            mDown.Enabled = file != null && !ReadOnly && node.NextNavPoint() != null;

            mLeft.Enabled = file != null && !ReadOnly && node.ParentNavPoint() != null;
            mRight.Enabled = file != null && !ReadOnly && node.PreviousNavPoint() != null;

            // Edit and Remove need only a selected node, while New works with no selection because
            // it appends to the map.
            mPick.Enabled = !ReadOnly && node != null;
            mRemove.Enabled = !ReadOnly && node != null;
            mNew.Enabled = !ReadOnly;
            mEdit.Enabled = file != null;
            mEditText.Enabled = file != null;

        }

        protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e)
        {
            base.OnValidateInput(e);

           
        }
    }
}
