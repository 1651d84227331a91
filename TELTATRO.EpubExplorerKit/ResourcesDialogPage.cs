/*
 * Lists the eBook's manifest items, except XHTML documents and the NCX table, in a grid where the
 * user can open them, open them as text, import, remove or export. LoadTable rebuilds every row
 * from the package manifest when the page is activated and after this page's own operations are
 * done or undone. Each row's tag holds its manifest XmlNode, and its Path cell holds the item's
 * relative Url. The selection properties read these tags back and map relative paths through the
 * OPS folder to entries inside the book's zip. Import and remove run as editor Operations that
 * name this page as their source, so the do and undo callbacks can reload the grid and restore the
 * selection recorded on the operation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.FilePackageKit;
using TELTATRO.AppKit;

namespace TELTATRO.EpubExplorerKit
{
    public class ResourcesDialogPage: Dialog
    {
        private System.ComponentModel.IContainer components;
        private Button mEdit;
        private CustomDataGridView mTable;
        private Button mEditText;
        private Button mRemove;
        private Button mNew;
        private Button mExport;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
              components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Takes the first selected row's manifest-relative Url, maps it into the OPS folder and
        /// then into the zip of the currently open book; null when no row is selected.
        /// </summary>
        public IUrl SelectedUrl {
          get {
            IUrl url = SelectedRelativeUrl;
            if (url == null) return null;
            url = Editor.Package.ToOPSFile(url);
            return Editor.CurrentUrl.AddZipFile(url.ToString());
          }
        }
        /// <summary>
        /// Reads the Url stored on the Path cell of the first selected row; null when nothing is
        /// selected or that tag is not a Url.
        /// </summary>
        public IUrl SelectedRelativeUrl {
          get {
            if (mTable.SelectedRows.Count == 0) return null;
            return mTable.SelectedRows[0].Cells["Path"].Tag as Url;
          }
        }

        /// <summary>
        /// Looked up from the caller through the command router on every access; null when no
        /// EpubExplorer is found, which LoadTable checks before it reads the package.
        /// </summary>
        public EpubExplorer Editor => CommandRouter.FindEditor(Caller) as EpubExplorer;
        /// <summary>
        /// Yields the Path-cell Url of each selected row lazily, skipping rows whose tag is not a
        /// Url, so each enumeration reflects the selection at that moment.
        /// </summary>
        public IEnumerable<IUrl> SelectedRelativeUrls
        {
          get
          {
            foreach (DataGridViewRow row in mTable.SelectedRows) {
              Url url = row.Cells["Path"].Tag as Url;
              if (url == null) continue;
              yield return url;
            }
          }
        }
        /// <summary>
        /// Applies the same OPS-folder and zip mapping as SelectedUrl to each selected relative
        /// Url.
        /// </summary>
        public IEnumerable<IUrl> SelectedUrls {
          get {
            foreach (IUrl rel in SelectedRelativeUrls) {
                IUrl ops = Editor.Package.ToOPSFile(rel);
                IUrl zip = Editor.CurrentUrl.AddZipFile(ops);
                yield return zip;
            }
          }
        }
        public System.Xml.XmlNode SelectedNode {
            get => mTable.SelectedRows.Count == 0
                ? null
                : mTable.SelectedRows[0].Tag as System.Xml.XmlNode;
            // Matches rows by reference to the exact XmlNode instance and selects only the first
            // match; a null or unmatched value leaves nothing selected.
            set {
                mTable.ClearSelection();
                if (value != null) {
                    foreach (DataGridViewRow row in mTable.Rows) {
                        if (row.Tag != value) continue;
                        row.Selected = true;
                        break;
                  }
                }
            }
        }

        public override void InitLocalizedStrings()
        {
            base.InitLocalizedStrings();
            mEdit.Text = S.Get(42, "Open");
            mEditText.Text = S.Get(43, "Open as Text");
            mRemove.Text = S.Get(44, "Remove...");
            mNew.Text = S.Get(45, "Import...");
            mExport.Text = S.Get(46, "Export...");
            Text = S.Get(47, "Resources");
        }
        public ResourcesDialogPage() {
            this.InitializeComponent();
        }
        /// <summary>
        /// Empties the grid first, so preview mode or a missing editor leave it blank. Only child
        /// elements named item become rows, and each row keeps its node as its tag so SelectedNode
        /// can find it again.
        /// </summary>
        protected void LoadTable() {
            mTable.Rows.Clear();
            if (PreviewMode) return;
            if (Editor == null) return;
            foreach (XmlNode node in Editor.Package.Manifest.ManifestNode) {
                if (node.Name != "item") continue;
                String name = XmlNodeWrapper.GetAttributeString(node, "id", null);
                String path = XmlNodeWrapper.GetAttributeString(node, "href", null);
                String mediaType = XmlNodeWrapper.GetAttributeString(node, "media-type", null);

                Url url = new Url(path);
                if ((mediaType == "application/xhtml+xml") || (mediaType == "application/x-dtbncx+xml")) continue;

                DataGridViewRow row = this.AddRow(mTable);

                row.Tag = node;
                row.Cells["Name"].Value = url.NameWithoutExtension;
                row.Cells["Type"].Value = url.Extension;
                row.Cells["MediaType"].Value = mediaType;
                row.Cells["Path"].Value = url.ToString();
                row.Cells["Path"].Tag = url;
            }
        }
        /// <summary>
        /// Only operations started by this page trigger a reload; because the rebuild replaces
        /// every row, the selection is reapplied from the node stored on the operation.
        /// </summary>
        public override void OnAfterDoOperation(Operation op)
        {
            base.OnAfterDoOperation(op);
            if (op.SourceControl == this) {
                this.LoadTable();
                this.SelectedNode = op.SelectionAfterDo as XmlNode;
            }
        }
        /// <summary>
        /// Mirrors the do case but restores the selection recorded for undo.
        /// </summary>
        public override void OnAfterUndoOperation(Operation op)
        {
            base.OnAfterUndoOperation(op);
            if (op.SourceControl == this) {
                this.LoadTable();
                this.SelectedNode = op.SelectionAfterUndo as XmlNode;
            }
        }
        /// <summary>
        /// Returns true for each of the five buttons handled here; any other control goes to the
        /// base class. A double-click in the grid also comes through here as mEdit.
        /// </summary>
        protected override bool OnControlClicked(Control c)
        {
            if (c == mEdit) {
                IUrl url = this.SelectedUrl;
                CommandRouter.TryInvoke(Editor, this, new FileOpenThisFileCommand(url));
                return true;
            }
            if (c == mEditText) {
                IUrl src = this.SelectedUrl;
                // Sets OpenAs to "text" on the converted Url, then passes it to the same open
                // command that the Open button uses.
                Url url = src.ToUrl(); url.OpenAs = "text";
                CommandRouter.TryInvoke(Editor, this, new FileOpenThisFileCommand(url));
                return true;
            }
            if (c == mNew) {
                this.RunNewDialog();
                return true;
            }
            if (c == mRemove) {
                this.RunRemoveOperation();
                return true;
            }
            if (c == mExport) {
                this.RunExportDialog();
                return true;
            }
            return base.OnControlClicked(c);
        }
        /// <summary>
        /// Exports the whole selection when more than one row is selected; otherwise it passes only
        /// the first selected row's relative Url, which is null when nothing is selected.
        /// </summary>
        protected void RunExportDialog() {
            if (mTable.SelectedRows.Count > 1) {
              Editor.RunExportDialog(SelectedRelativeUrls);
            } else {
              Editor.RunExportDialog(SelectedRelativeUrl);
            }
        }
        /// <summary>
        /// The prompt text is prepared before the confirm dialog is shown, and Cancel ends with no
        /// change. The current node is recorded for both do and undo, so the reload after either
        /// step can reselect it if it is still listed.
        /// </summary>
        protected void RunRemoveOperation() {
            UA.Format(S.Get(34, "Confirm removing the {0} from the eBook?"), SelectedUrl.Name);
            if (!UA.ConfirmOKCancel()) return;

            Operation op = Editor.StartOperation(S.Get(35, "Remove Chapter"));
            RemoveFileChange ch = new RemoveFileChange(SelectedUrl);
            op.AddChange(ch);
            op.SourceControl = this;
            op.SelectionAfterDo = SelectedNode;
            op.SelectionAfterUndo = SelectedNode;
            op.TryRunWithUI();
        }
        /// <summary>
        /// Cancel returns before the remembered dialog state is stored, so only accepted choices
        /// update it.
        /// </summary>
        protected void RunNewDialog() {
            using (OpenFileDialog fileDialog = new OpenFileDialog()) { 
              Dialog.RestoreNamedFileDialog(fileDialog, "Resources");
              DialogResult result = fileDialog.ShowDialog(this);
              if (result == DialogResult.Cancel) return;
              Url localFileUrl = new Url(fileDialog.FileName);

              Dialog.StoreNamedFileDialog(fileDialog, "Resources");
              // Only the file name of the chosen local file is kept, so an import always lands
              // directly under the book's OPS folder, e.g. C:\pics\cover.jpg becomes OPS/cover.jpg.
              Url url = new Url(localFileUrl.Name);
              IUrl path = Editor.Package.ToOPSFile(url);

              // An existing file at the target path is replaced only after the user answers Yes;
              // No returns before any operation is started.
              if (Editor.Package.DoesFileExist(path)) {
                  UA.Format(S.Get(36, "Do you want to overwrite existing file {0}?"), path.ToString());
                  if (!UA.ConfirmYesNo()) return;
              }
              IUrl newFileUrl = Editor.Package.SourceUrl.AddZipFile(path.ToString());

              Operation op = Editor.StartOperation(S.Get(37, "Remove Chapter"));
              ReplaceFileChange ch = new ReplaceFileChange(newFileUrl, localFileUrl);
              op.AddChange(ch);
              op.SourceControl = this;
              op.SelectionAfterDo = SelectedNode;
              op.SelectionAfterUndo = SelectedNode;
              op.TryRunWithUI();
            }
        }
        /// <summary>
        /// Recreates the columns with the keys Name, Type, MediaType and Path that LoadTable and
        /// the selection properties index by, so renaming a key breaks those lookups. FullRowSelect
        /// together with MultiSelect lets Export act on several rows at once.
        /// </summary>
        protected override void OnDialogInit(EventArgs e)
        {
          base.OnDialogInit(e);

          mTable.AllowUserToDeleteRows = false;
          mTable.AllowUserToResizeColumns = false;
          mTable.AllowUserToAddRows = false;
          mTable.AllowUserToResizeRows = false;
          mTable.MultiSelect = true;
          mTable.RowHeadersVisible = false;
          mTable.BackgroundColor = Color.White;
          // Giving the grid lines the background color hides them.
          mTable.GridColor = this.mTable.BackgroundColor;
          mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
          mTable.CellContentDoubleClick += this.mTable_CellContentDoubleClick;

          mTable.Columns.Clear();
          mTable.AddStandardTextColumn("Name", S.Get(38, "Name"));
          mTable.AddStandardTextColumn("Type", S.Get(39, "Extension"));
          mTable.AddStandardTextColumn("MediaType", S.Get(40, "Media Type"));
          mTable.AddStandardTextColumn("Path", S.Get(41, "Path"));
          mTable.AddFillerColumn();
        }
        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
        }
        protected override void OnDialogActivated(EventArgs e)
        {
            base.OnDialogActivated(e);
            // Rebuilds the rows on each activation, so manifest changes made while the page was
            // inactive become visible.
            this.LoadTable();
        }
        private void mTable_CellContentDoubleClick(System.Object sender, DataGridViewCellEventArgs e)
        {
            // Header cells report a negative RowIndex. Clicks there, and double-clicks with no
            // selection, are ignored; any other double-click acts like the Open button.
            if (e.RowIndex < 0) return;
            if (this.SelectedUrl == null) return;
            this.OnControlClicked(mEdit);
        }
        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
        }
        protected override void OnValidateInput(CancelEventArgs e)
        {
            base.OnValidateInput(e);
        }
        /// <summary>
        /// Button states are computed from SelectedUrl, which depends only on the first selected
        /// row.
        /// </summary>
        protected override void OnUpdateUI(Control c)
        {
          base.OnUpdateUI(c);
          IUrl url = this.SelectedUrl;
          mEdit.Enabled = url != null;
          mEditText.Enabled = url != null;
          mExport.Enabled = url != null;
          // Removal and import also require the page to be writable; the other buttons need only a
          // selected resource.
          mRemove.Enabled = !ReadOnly && url != null;
          mNew.Enabled = !ReadOnly;
        }

        /// <summary>
        /// The table sits at the top left and is anchored to all four edges so it grows with the
        /// page. The two Open buttons stay at the bottom left, while Import, Remove and Export are
        /// stacked down the right side.
        /// </summary>
        private void InitializeComponent()
        {
            StringFormat rowIndexFormat = new StringFormat();
            mEdit = new Button();
            mTable = new CustomDataGridView();
            mEditText = new Button();
            mRemove = new Button();
            mNew = new Button();
            mExport = new Button();
            ((ISupportInitialize)mTable).BeginInit();
            SuspendLayout();
            // 
            // mEdit
            // 
            mEdit.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            mEdit.Location = new Point(12, 207);
            mEdit.Name = "mEdit";
            mEdit.Size = new Size(83, 21);
            mEdit.TabIndex = 9;
            mEdit.Text = "Open";
            // 
            // mTable
            // 
            mTable.AllowUserToAddRows = false;
            mTable.AllowUserToDeleteRows = false;
            mTable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            mTable.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
            mTable.AutoSelectOnRightClick = true;
            mTable.BackgroundColor = Color.White;
            mTable.BorderColor = Color.DarkGray;
            mTable.BorderStyle = BorderStyle.Fixed3D;
            mTable.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            mTable.DisplayRowIndeces = false;
            mTable.HandleClipboardCommands = true;
            mTable.ListValueColumn = null;
            mTable.Location = new Point(13, 13);
            mTable.Name = "mTable";
            mTable.ReadOnly = true;
            mTable.RemoveRowsOnDelete = false;
            mTable.RemoveSelectedRowsOnDelete = false;
            rowIndexFormat.Alignment = StringAlignment.Far;
            rowIndexFormat.HotkeyPrefix = HotkeyPrefix.None;
            rowIndexFormat.LineAlignment = StringAlignment.Center;
            rowIndexFormat.Trimming = StringTrimming.Character;
            mTable.RowIndexFormat = rowIndexFormat;
            mTable.RowIndexFormatRightMargin = 5;
            mTable.Size = new Size(304, 188);
            mTable.SupportsFind = false;
            mTable.SupportsReplace = false;
            mTable.SyncXml = false;
            mTable.SyncXmlChild = "Node";
            mTable.SyncXmlFromChildValues = false;
            mTable.SyncXmlRoot = "Root";
            mTable.TabIndex = 10;
            mTable.WithinInit = false;
            // 
            // mEditText
            // 
            mEditText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            mEditText.Location = new Point(101, 207);
            mEditText.Name = "mEditText";
            mEditText.Size = new Size(83, 21);
            mEditText.TabIndex = 11;
            mEditText.Text = "Open as Text";
            // 
            // mRemove
            // 
            mRemove.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            mRemove.Location = new Point(323, 40);
            mRemove.Name = "mRemove";
            mRemove.Size = new Size(83, 21);
            mRemove.TabIndex = 17;
            mRemove.Text = "Remove...";
            // 
            // mNew
            // 
            mNew.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            mNew.Location = new Point(323, 13);
            mNew.Name = "mNew";
            mNew.Size = new Size(83, 21);
            mNew.TabIndex = 16;
            mNew.Text = "Import...";
            // 
            // mExport
            // 
            mExport.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            mExport.Location = new Point(323, 67);
            mExport.Name = "mExport";
            mExport.Size = new Size(83, 21);
            mExport.TabIndex = 20;
            mExport.Text = "Export...";
            // 
            // ResourcesDialogPage
            // 
            ClientSize = new Size(418, 240);
            Controls.Add(mExport);
            Controls.Add(mRemove);
            Controls.Add(mNew);
            Controls.Add(mEditText);
            Controls.Add(mTable);
            Controls.Add(mEdit);
            MinimizeBox = false;
            MinimumSize = new Size(434, 176);
            Name = "ResourcesDialogPage";
            SizeGripStyle = SizeGripStyle.Show;
            Text = "Resources";
            ((ISupportInitialize)mTable).EndInit();
            ResumeLayout(false);
        }
    }
}
