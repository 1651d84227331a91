/*
 * Shows the itemref entries of an EPUB package's spine in a read-only grid and lets the user
 * reorder, add, edit, remove, import, duplicate, export and open chapters. LoadSpine rebuilds
 * every row from the manifest's spine node, keeping the spine XmlNode in the row's Tag and the
 * chapter url in the Path cell's Tag, and the selection properties read back from those two tags.
 * Each editing action wraps its changes in an Operation from the editor with SourceControl set to
 * this page, so OnAfterDoOperation and OnAfterUndoOperation reload the grid only for operations
 * this page started. OnControlClicked dispatches button clicks, and OnUpdateUI enables buttons
 * from the current selection and ReadOnly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using System.IO;

using TELTATRO;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using TELTATRO.FilePackageKit;
using TELTATRO.EpubKit;

namespace TELTATRO.EpubExplorerKit {
	public class SpineDialogPage:Dialog {
		private System.ComponentModel.IContainer components;
		private Button mEdit;
		private CustomDataGridView mTable;
		private Button mEditText;
		private Button mUp;
		private Button mDown;
		private Button mNew;
		private Button mRemove;
		private Button mChange;
		private Button mAdd;
		private Button mDuplicate;
		private Button mExport;
		private Button mImport;

		protected override void Dispose(bool disposing) {
			if(disposing)
				if(components!=null)
					components.Dispose();
			base.Dispose(disposing);
		}

		#region Designer
		/// <summary>
		/// Designer layout: the open buttons sit bottom-left, the action buttons sit on the right,
		/// and the grid is read-only. The button texts set here are replaced in
		/// InitLocalizedStrings.
		/// </summary>
		private void InitializeComponent() {
			System.Drawing.StringFormat stringFormat1 = new System.Drawing.StringFormat();
			this.mEdit = new System.Windows.Forms.Button();
			this.mTable = new TELTATRO.AppKit.CustomDataGridView();
			this.mEditText = new System.Windows.Forms.Button();
			this.mUp = new System.Windows.Forms.Button();
			this.mDown = new System.Windows.Forms.Button();
			this.mNew = new System.Windows.Forms.Button();
			this.mRemove = new System.Windows.Forms.Button();
			this.mChange = new System.Windows.Forms.Button();
			this.mAdd = new System.Windows.Forms.Button();
			this.mDuplicate = new System.Windows.Forms.Button();
			this.mExport = new System.Windows.Forms.Button();
			this.mImport = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
			this.SuspendLayout();
			// 
			// mEdit
			// 
			this.mEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mEdit.Location = new System.Drawing.Point(12, 324);
			this.mEdit.Name = "mEdit";
			this.mEdit.Size = new System.Drawing.Size(83, 21);
			this.mEdit.TabIndex = 9;
			this.mEdit.Text = "Open";
			// 
			// mTable
			// 
			this.mTable.AllowUserToAddRows = false;
			this.mTable.AllowUserToDeleteRows = false;
			this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right));
			this.mTable.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
			this.mTable.AutoSelectOnRightClick = true;
			this.mTable.BackgroundColor = System.Drawing.Color.White;
			this.mTable.BorderColor = System.Drawing.Color.DarkGray;
			this.mTable.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.mTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.mTable.DisplayRowIndeces = false;
			this.mTable.HandleClipboardCommands = true;
			this.mTable.ListValueColumn = null;
			this.mTable.Location = new System.Drawing.Point(13, 13);
			this.mTable.Name = "mTable";
			this.mTable.ReadOnly = true;
			this.mTable.RemoveRowsOnDelete = false;
			this.mTable.RemoveSelectedRowsOnDelete = false;
			stringFormat1.Alignment = System.Drawing.StringAlignment.Far;
			stringFormat1.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
			stringFormat1.LineAlignment = System.Drawing.StringAlignment.Center;
			stringFormat1.Trimming = System.Drawing.StringTrimming.Character;
			this.mTable.RowIndexFormat = stringFormat1;
			this.mTable.RowIndexFormatRightMargin = 5;
			this.mTable.Size = new System.Drawing.Size(304, 305);
			this.mTable.SupportsFind = false;
			this.mTable.SupportsReplace = false;
			this.mTable.SyncXml = false;
			this.mTable.SyncXmlChild = "Node";
			this.mTable.SyncXmlFromChildValues = false;
			this.mTable.SyncXmlRoot = "Root";
			this.mTable.TabIndex = 10;
			this.mTable.WithinInit = false;
			// 
			// mEditText
			// 
			this.mEditText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mEditText.Location = new System.Drawing.Point(101, 324);
			this.mEditText.Name = "mEditText";
			this.mEditText.Size = new System.Drawing.Size(83, 21);
			this.mEditText.TabIndex = 11;
			this.mEditText.Text = "Open as Text";
			// 
			// mUp
			// 
			this.mUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mUp.Location = new System.Drawing.Point(323, 13);
			this.mUp.Name = "mUp";
			this.mUp.Size = new System.Drawing.Size(83, 21);
			this.mUp.TabIndex = 12;
			this.mUp.Text = "Up";
			// 
			// mDown
			// 
			this.mDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mDown.Location = new System.Drawing.Point(323, 40);
			this.mDown.Name = "mDown";
			this.mDown.Size = new System.Drawing.Size(83, 21);
			this.mDown.TabIndex = 13;
			this.mDown.Text = "Down";
			// 
			// mNew
			// 
			this.mNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mNew.Location = new System.Drawing.Point(323, 94);
			this.mNew.Name = "mNew";
			this.mNew.Size = new System.Drawing.Size(83, 21);
			this.mNew.TabIndex = 14;
			this.mNew.Text = "New...";
			// 
			// mRemove
			// 
			this.mRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mRemove.Location = new System.Drawing.Point(323, 229);
			this.mRemove.Name = "mRemove";
			this.mRemove.Size = new System.Drawing.Size(83, 21);
			this.mRemove.TabIndex = 15;
			this.mRemove.Text = "Remove";
			// 
			// mChange
			// 
			this.mChange.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mChange.Location = new System.Drawing.Point(323, 202);
			this.mChange.Name = "mChange";
			this.mChange.Size = new System.Drawing.Size(83, 21);
			this.mChange.TabIndex = 16;
			this.mChange.Text = "Edit...";
			// 
			// mAdd
			// 
			this.mAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mAdd.Location = new System.Drawing.Point(323, 175);
			this.mAdd.Name = "mAdd";
			this.mAdd.Size = new System.Drawing.Size(83, 21);
			this.mAdd.TabIndex = 17;
			this.mAdd.Text = "Add...";
			// 
			// mDuplicate
			// 
			this.mDuplicate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mDuplicate.Location = new System.Drawing.Point(323, 121);
			this.mDuplicate.Name = "mDuplicate";
			this.mDuplicate.Size = new System.Drawing.Size(83, 21);
			this.mDuplicate.TabIndex = 18;
			this.mDuplicate.Text = "Duplicate...";
			// 
			// mExport
			// 
			this.mExport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mExport.Location = new System.Drawing.Point(323, 256);
			this.mExport.Name = "mExport";
			this.mExport.Size = new System.Drawing.Size(83, 21);
			this.mExport.TabIndex = 19;
			this.mExport.Text = "Export...";
			// 
			// mImport
			// 
			this.mImport.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mImport.Location = new System.Drawing.Point(323, 148);
			this.mImport.Name = "mImport";
			this.mImport.Size = new System.Drawing.Size(83, 21);
			this.mImport.TabIndex = 20;
			this.mImport.Text = "Import...";
			// 
			// SpineDialogPage
			// 
			this.ClientSize = new System.Drawing.Size(418, 357);
			this.Controls.Add(this.mImport);
			this.Controls.Add(this.mExport);
			this.Controls.Add(this.mDuplicate);
			this.Controls.Add(this.mAdd);
			this.Controls.Add(this.mChange);
			this.Controls.Add(this.mRemove);
			this.Controls.Add(this.mNew);
			this.Controls.Add(this.mDown);
			this.Controls.Add(this.mUp);
			this.Controls.Add(this.mEditText);
			this.Controls.Add(this.mTable);
			this.Controls.Add(this.mEdit);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(434, 176);
			this.Name = "SpineDialogPage";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Spine";
			((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		public SpineDialogPage() {
			InitializeComponent();
		}

		#region Properties
		/// <summary>
		/// Resolved anew on every access through CommandRouter from Caller, and null when that
		/// editor is not an EpubExplorer. LoadSpine checks for null, but the action methods assume
		/// a non-null editor.
		/// </summary>
		public EpubExplorer Editor {
			get {
				return CommandRouter.FindEditor(Caller) as EpubExplorer;
			}
		}

		/// <summary>
		/// The getter returns the node of the first selected row. The setter clears the selection,
		/// then selects the row whose Tag is the same node object by reference, so restoring a
		/// selection after LoadSpine works only while that node is still in the spine. A null value
		/// just clears the selection.
		/// </summary>
		public XmlNode SelectedNode {
			get {
				if(mTable.SelectedRows.Count==0)
					return null;
				return mTable.SelectedRows[0].Tag as XmlNode;
			}
			set {
				mTable.ClearSelection();
				if(value!=null)
					foreach(DataGridViewRow row in mTable.Rows)
						if(row.Tag==value) {
							row.Selected = true;
							break;
						}
			}
		}

		/// <summary>
		/// Yields lazily and skips rows whose Path tag is not a Url, such as the missing-file rows,
		/// where LoadSpine never sets that tag.
		/// </summary>
		public IEnumerable<IUrl> SelectedRelativeUrls {
			get {
				foreach(DataGridViewRow row in mTable.SelectedRows) {
					Url url = row.Cells["Path"].Tag as Url;
					if(url!=null)
						yield return url;
				}
			}
		}

		/// <summary>
		/// Each relative url is first mapped to its path inside the package's OPS folder, then
		/// wrapped as an entry of the currently opened container file.
		/// </summary>
		public IEnumerable<IUrl> SelectedUrls {
			get {
				foreach(IUrl rel in SelectedRelativeUrls) {
					IUrl ops = Editor.Package.ToOPSFile(rel);
					IUrl zip = Editor.CurrentUrl.AddZipFile(ops);
					yield return zip;
				}
			}
		}

		/// <summary>
		/// Returns null both when nothing is selected and when the first selected row is a
		/// missing-file row.
		/// </summary>
		public IUrl SelectedRelativeUrl {
			get {
				if(mTable.SelectedRows.Count==0)
					return null;
				return mTable.SelectedRows[0].Cells["Path"].Tag as Url;
			}
		}

		/// <summary>The index of the first selected row; -1 when no row is selected.</summary>
		int SelectedRowIndex {
			get { return mTable.SelectedRows.Count==0 ? -1 : mTable.SelectedRows[0].Index; }
		}

		public IUrl SelectedRelativeOPSUrl {
			get {
				IUrl url = SelectedRelativeUrl;
				if(url==null)
					return null;
				return Editor.Package.ToOPSFile(url);
			}
		}

		/// <summary>
		/// A null result here means the selection has no resolvable chapter. OnUpdateUI uses this
		/// to disable the Open, Open as Text and Export buttons.
		/// </summary>
		public IUrl SelectedUrl {
			get {
				IUrl url = SelectedRelativeOPSUrl;
				if(url==null)
					return null;
				return Editor.CurrentUrl.AddZipFile(url.ToString());
			}
		}
		#endregion

		#region Methods
		public override void InitLocalizedStrings() {
			base.InitLocalizedStrings();
			mEdit.Text        = S.Get(65, "Open");
			mEditText.Text    = S.Get(66, "Open as Text");
			mUp.Text          = S.Get(67, "Up");
			mDown.Text        = S.Get(68, "Down");
			mNew.Text         = S.Get(69, "New...");
			mRemove.Text      = S.Get(70, "Remove");
			mChange.Text      = S.Get(71, "Edit...");
			mAdd.Text         = S.Get(72, "Add...");
			mDuplicate.Text   = S.Get(73, "Duplicate...");
			mExport.Text      = S.Get(74, "Export...");
			mImport.Text      = S.Get(75, "Import...");
			this.Text = S.Get(76, "Spine");
		}

		/// <summary>
		/// Only itemref children become rows; whitespace, comments and other elements are skipped.
		/// The row Tag is set before the idref lookup, so an entry whose idref does not resolve can
		/// still be moved, edited or removed. Its row shows a placeholder and leaves Linear, Path
		/// and the Path tag empty. In preview mode, or without an editor, the grid stays empty.
		/// </summary>
		protected void LoadSpine() {
			mTable.Rows.Clear();
			if(PreviewMode==false && Editor!=null)
				foreach(XmlNode node in Editor.Package.Manifest.SpineNode) {
					if(node.Name!="itemref")
						continue;
					DataGridViewRow row = AddRow(mTable);
					row.Tag = node;
					string id = node.GetAttributeString("idref", null);
					string linear = node.GetAttributeString("linear", null);
					IUrl urlchapter = Editor.Package.Manifest.LookupUrl(id);
					if(urlchapter==null) {
						row.Cells["Chapter"].Value = S.Get(48, "(missing file)");
						continue;
					}
					row.Cells["Chapter"].Value = urlchapter.NameWithoutExtension;
					row.Cells["Linear"].Value = linear;
					row.Cells["Path"].Value = urlchapter.ToString();
					row.Cells["Path"].Tag = urlchapter;
				}
		}

		/// <summary>
		/// Other pages' operations are ignored here, which is why every action below sets
		/// SourceControl to this.
		/// </summary>
		public override void OnAfterDoOperation(Operation op) {
			base.OnAfterDoOperation(op);
			if(op.SourceControl==this) {
				LoadSpine();
				SelectedNode = op.SelectionAfterDo as XmlNode;
			}
		}
		public override void OnAfterUndoOperation(Operation op) {
			base.OnAfterUndoOperation(op);
			if(op.SourceControl==this) {
				LoadSpine();
				SelectedNode = op.SelectionAfterUndo as XmlNode;
			}
		}

		/// <summary>
		/// dx is -1 for Up and +1 for Down. The same node is stored for both do and undo, so the
		/// moved row stays selected after the reload.
		/// </summary>
		protected void RunMoveOperation(int dx) {
			Operation op = Editor.StartOperation(S.Get(49, "Move Chapter"));
			MoveXmlNodeChange move = new MoveXmlNodeChange(SelectedNode, dx);
			op.SourceControl = this;
			op.SelectionAfterDo = SelectedNode;
			op.SelectionAfterUndo = SelectedNode;
			op.AddChange(move);
			op.TryRunWithUI();
		}

		/// <summary>
		/// A row without a resolvable url gets a plain yes/no question. Otherwise Yes, No and
		/// Cancel are offered. In either case the spine itemref and the manifest entry looked up
		/// from the relative url are both queued for removal. Only Yes, with a relative url
		/// present, also queues deletion of the chapter file.
		/// </summary>
		protected void RunRemoveOperation() {
			DialogResult result = DialogResult.Yes;
			if(SelectedUrl==null) {
				UA.Format(S.Get(50, "Remove selected spine entry?"));
				if(!UA.ConfirmYesNo())
					return;
			} else {
				UA.Format(S.Get(51, "Should the chapter be completly removed from the eBook \n(click 'No' to just remove from the spine)"), SelectedUrl.Name);
				result = UA.ConfirmYesNoCancel();
			}
			if(result==DialogResult.Cancel)
				return;
			Operation op = Editor.StartOperation(S.Get(52, "Remove Chapter"));
			RemoveXmlNodeChange removespineref = new RemoveXmlNodeChange(SelectedNode);
			op.AddChange(removespineref);
			RemoveXmlNodeChange removemanifestref = new RemoveXmlNodeChange(Editor.Package.Manifest.LookupManifestEntry(SelectedRelativeUrl));
			op.AddChange(removemanifestref);
			if(SelectedRelativeUrl!=null && result==DialogResult.Yes) {
				RemoveChapterEpubChange removefile = new RemoveChapterEpubChange(Editor.Package, SelectedRelativeUrl);
				op.AddChange(removefile);
			}
			op.SourceControl = this;
			op.SelectionAfterDo = SelectedNode;
			op.SelectionAfterUndo = SelectedNode;
			op.TryRunWithUI();
		}

		/// <summary>
		/// Only files whose content is detected as XHTML are accepted. The chapter keeps just the
		/// picked file's name, e.g. a picked file ch1.xhtml becomes ch1.xhtml inside the OPS
		/// folder. If that name already exists, the user is asked to confirm, and the stored file
		/// is replaced in place without touching the spine. Otherwise the file is streamed in as a
		/// new chapter.
		/// </summary>
		protected void RunImportDialog() {
			using(OpenFileDialog dlg = new OpenFileDialog()) {
				RestoreNamedFileDialog(dlg, "Import");
				AddFilterExtensionList(dlg, S.Get(53, "Chapter"), "htm;html;xml;xhtm;xhtml");
				DialogResult result = dlg.ShowDialog(this);
				if(result==DialogResult.Cancel)
					return;
				StoreNamedFileDialog(dlg, "Import");
				IUrl file = new Url(dlg.FileName);
				KnownXmlFileType xmltype = XmlDocumentWrapper.GetFileType(file);
				if(xmltype!=KnownXmlFileType.Xhtml) {
					UA.Format(S.Get(54, "The selected file {0} is not an XHTML file"), file.Name);
					UA.ReportException();
					return;
				}
				IUrl chaptername = new Url(file.Name);
				IUrl opschapter = Editor.Package.ToOPSFile(chaptername);
				if(Editor.Package.DoesFileExist(opschapter)) {
					UA.Format(S.Get(55, "The chapter file {0} does already exist. Do you want to overwrite it?"), opschapter.ToString());
					bool ok = UA.ConfirmOKCancel();
					if(!ok)
						return;
					Operation op = Editor.StartOperation(S.Get(56, "Replace Chapter"));
					IUrl zippedopschapter = Editor.CurrentUrl.AddZipFile(opschapter);
					ReplaceFileChange replace = new ReplaceFileChange(zippedopschapter, file);
					op.AddChange(replace);
					op.SourceControl = this;
					op.SelectionAfterDo = SelectedNode;
					op.SelectionAfterUndo = SelectedNode;
					op.TryRunWithUI();
				} else {
					Operation op = Editor.StartOperation(S.Get(57, "Import Chapter"));
					Stream fileStream = FileSystem.Shared.MapFile(file);
					// The new chapter is placed after the first selected row, or at the end of the
					// spine when no row is selected.
					NewChapterEpubChange newchapter = new NewChapterEpubChange(Editor.Package, chaptername, fileStream, SelectedRowIndex);
					op.AddChange(newchapter);
					op.SourceControl = this;
					op.SelectionAfterUndo = SelectedNode;
					op.TryRunWithUI();
				}
		  }
		}
		/// <summary>
		/// With more than one row selected, all selected relative urls are exported. Otherwise only
		/// the first selected one is.
		/// </summary>
		protected void RunExportDialog() {
			if(mTable.SelectedRows.Count>1) {
				Editor.RunExportDialog(SelectedRelativeUrls);
				return;
			}
			Editor.RunExportDialog(SelectedRelativeUrl);
		}

		/// <summary>
		/// The new chapter's content comes from the fixed template url, and its name comes from the
		/// dialog's string result. It is inserted at the same position rule as an import.
		/// </summary>
		protected void RunNewDialog() {
			IUrl chapterurl = new Url("applanguage:Templates/EPUB/Template.htm");
			IUrl result = null;
			using(NewChapterDialog dlg = new NewChapterDialog()) {
				DialogResult dialogresult = dlg.Run(this);
				if(dialogresult==DialogResult.Cancel)
					return;
				result = new Url(dlg.StringResult);
				Operation op = Editor.StartOperation(S.Get(58, "New Chapter"));
				Stream fileStream = FileSystem.Shared.MapFile(chapterurl);
				NewChapterEpubChange newchapter = new NewChapterEpubChange(Editor.Package, result, fileStream, SelectedRowIndex);
				op.AddChange(newchapter);
				op.SourceControl = this;
				op.SelectionAfterUndo = SelectedNode;
				op.TryRunWithUI();
			}
		}

		/// <summary>
		/// Copies the content of the first selected chapter under the new name. The button is
		/// enabled only when that chapter has a url.
		/// </summary>
		protected void RunDuplicateDialog() {
			IUrl result = null;
			using(DuplicateChapterDialog dlg = new DuplicateChapterDialog()) {
				DialogResult dialogresult = dlg.Run(this);
				if(dialogresult==DialogResult.Cancel)
					return;
				result = new Url(dlg.StringResult);
				Operation op = Editor.StartOperation(S.Get(59, "Duplicate Chapter"));
				Stream stream =Editor.Package.MapFile(SelectedRelativeOPSUrl);
				NewChapterEpubChange newchapter = new NewChapterEpubChange(Editor.Package, result, stream, SelectedRowIndex);
				op.AddChange(newchapter);
				op.SourceControl = this;
				op.SelectionAfterUndo = SelectedNode;
				op.TryRunWithUI();
			}
		}

		/// <summary>
		/// Only the idref and linear attributes change, through a PropertyChange, so undo restores
		/// their previous values. The new idref is the manifest id of the url picked in the dialog.
		/// </summary>
		protected void RunChangeDialog() {
			XmlNode node = SelectedNode;
			using(EditSpineEntryDialog dlg = new EditSpineEntryDialog()) {
				dlg.SelectedRelativeUrl = SelectedRelativeUrl;
				// A missing linear attribute reads as true (EPUB's default), and the edited value is
				// always written back as "yes" or "no".
				dlg.Linear = node.GetAttributeBool("linear", true);
				DialogResult result = dlg.Run(this);
				if(result==DialogResult.Cancel)
					return;
				Operation op = Editor.StartOperation(S.Get(60, "Edit Entry"));
				//get new Values:
				bool NewLinear = dlg.Linear;
				string NewIdref = Editor.Package.Manifest.LookupId(dlg.SelectedRelativeUrl);

				PropertyBag bag = new PropertyBag();
				bag[new PropertyPath("attribute", "idref")] = NewIdref;
				bag[new PropertyPath("attribute", "linear")] = (NewLinear)?("yes"):("no");
				PropertyChange change = new PropertyChange(new XmlNodeWrapper(node), bag);
				op.SourceControl = this;
				op.SelectionAfterDo = node;
				op.SelectionAfterUndo = node;
				op.AddChange(change);
				op.TryRunWithUI();
			}
		}

		/// <summary>
		/// The new spine entry gets its attributes directly through ReadBag before the operation
		/// runs. The only recorded change is its insertion, so undo removes the whole entry.
		/// </summary>
		protected void RunAddDialog() {
			using(EditSpineEntryDialog dlg = new EditSpineEntryDialog()) {
				dlg.Linear = true;
				DialogResult result = dlg.Run(this);
				if(result==DialogResult.Cancel)
					return;
				Operation op = Editor.StartOperation(S.Get(61, "Add Entry"));
				//get new Values:
				bool NewLinear = dlg.Linear;
				string NewIdref = Editor.Package.Manifest.LookupId(dlg.SelectedRelativeUrl);

				XmlNode node = Editor.Package.Manifest.CreateSpineEntry();
				PropertyBag bag = new PropertyBag();
				bag[new PropertyPath("attribute", "idref")] = NewIdref;
				bag[new PropertyPath("attribute", "linear")] = (NewLinear)?("yes"):("no");
				new XmlNodeWrapper(node).ReadBag(bag);
				op.SourceControl = this;
				op.SelectionAfterDo = node;
				op.SelectionAfterUndo = node;
				// The new entry is appended to the spine node itself, not placed relative to the
				// selected row.
				InsertXmlNodeChange insert = new InsertXmlNodeChange(node, Editor.Package.Manifest.SpineNode, InsertWhere.AppendChild);
				op.AddChange(insert);
				op.TryRunWithUI();
			}
		}

		#region Events
		/// <summary>When user doubleclicked a chapter</summary>
		private void mTable_CellDoubleClick(Object sender, DataGridViewCellEventArgs e) {
			// A double-click on the column header reports row index -1.
			if(e.RowIndex<0)
				return;
			// Missing-file rows have no url and cannot be opened. Other rows take the same path as
			// the Open button.
			if(SelectedUrl==null)
				return;
			OnControlClicked(mEdit);
		}
		#endregion
		#endregion

		#region Events: Inherited
		protected override void OnAcceptInput(EventArgs e) {
			base.OnAcceptInput(e);
		}
		/// <summary>
		/// Returns true for every button of this page and passes other controls to the base class.
		/// Open and Open as Text use SelectedUrl without a null check and rely on OnUpdateUI
		/// keeping those buttons disabled when it is null.
		/// </summary>
		protected override bool OnControlClicked(Control c) {
			if(c==mEdit) {
				IUrl zippedChapter = SelectedUrl;
				CommandRouter.TryInvoke(Editor, this, new FileOpenThisFileCommand(zippedChapter));
				return true;
			} else if(c==mEditText) {
				IUrl zippedChapter = SelectedUrl;
				// Copied into a Url so that OpenAs can be set to "text", which opens the same
				// chapter in the text view.
				Url zchap = zippedChapter.ToUrl();
				zchap.OpenAs = "text";
				CommandRouter.TryInvoke(Editor, this, new FileOpenThisFileCommand(zchap));
				return true;
			} else if(c==mUp) {
				RunMoveOperation(-1);
				return true;
			} else if(c==mDown) {
				RunMoveOperation(+1);
				return true;
			} else if(c==mNew) {
				RunNewDialog();
				return true;
			} else if(c==mDuplicate) {
				RunDuplicateDialog();
				return true;
			} else if(c==mAdd) {
				RunAddDialog();
				return true;
			} else if(c==mChange) {
				RunChangeDialog();
				return true;
			} else if(c==mRemove) {
				RunRemoveOperation();
				return true;
      } else if(c==mExport) {
        RunExportDialog();
				return true;
			} else if(c==mImport) {
				RunImportDialog();
				return true;
			}
			return base.OnControlClicked(c);
		}

		/// <summary>
		/// The grid is rebuilt on every activation, so changes made to the package elsewhere show
		/// up when the page is reactivated.
		/// </summary>
		protected override void OnDialogActivated(EventArgs e) {
			base.OnDialogActivated(e);
			LoadSpine();
		}

		/// <summary>
		/// The column names Chapter, Linear and Path must match the cell keys used in LoadSpine and
		/// the selection properties. Setting the grid colour to the background colour hides the
		/// grid lines. Multi-selection lets several chapters be exported at once.
		/// </summary>
		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);
			mTable.AllowUserToDeleteRows = false;
			mTable.AllowUserToResizeColumns = false;
			mTable.AllowUserToAddRows = false;
			mTable.AllowUserToResizeRows = false;
			mTable.MultiSelect = true;
			mTable.RowHeadersVisible = false;
			mTable.BackgroundColor = Color.White;
			mTable.GridColor = mTable.BackgroundColor;
			mTable.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			//EventHandlers:
			mTable.CellDoubleClick+=new DataGridViewCellEventHandler(mTable_CellDoubleClick);
			//Columns:
			mTable.Columns.Clear();
			mTable.AddStandardTextColumn("Chapter", S.Get(62, "Chapter"));
			mTable.AddStandardTextColumn("Linear", S.Get(63, "Linear"));
			mTable.AddStandardTextColumn("Path", S.Get(64, "Path"));
			mTable.AddFillerColumn();
		}
		protected override void OnDialogVisible(EventArgs e) {
			base.OnDialogVisible(e);
		}
		/// <summary>
		/// Up is disabled on the first row and Down on the last. For example, with 3 rows and row 2
		/// selected, 2 &lt; 2 is false, so Down is off. Both also need exactly one selected row.
		/// All editing buttons follow ReadOnly.
		/// </summary>
		protected override void OnUpdateUI(Control c) {
			base.OnUpdateUI(c);
			IUrl url = SelectedUrl;
			mEdit.Enabled = (url!=null);
			mEditText.Enabled = (url!=null);
			mExport.Enabled = (url!=null);
			mImport.Enabled = (ReadOnly==false);
			mDuplicate.Enabled = (ReadOnly==false && url!=null);
			mNew.Enabled = (ReadOnly==false);
			mAdd.Enabled = (ReadOnly==false);
			mRemove.Enabled = (ReadOnly==false && SelectedNode!=null);
			mChange.Enabled = (ReadOnly==false && SelectedNode!=null);
			mUp.Enabled = (mTable.SelectedRows.Count==1 && mTable.SelectedRows[0].Index>0 && ReadOnly==false);
			mDown.Enabled = (mTable.SelectedRows.Count==1 && mTable.SelectedRows[0].Index<(mTable.Rows.Count-1) && ReadOnly==false);
		}
		protected override void OnValidateInput(System.ComponentModel.CancelEventArgs e) {
			base.OnValidateInput(e);
		}
		#endregion
	}
	 
}
