using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
namespace TELTATRO.EpubExplorerKit {
	partial class EditSpineEntryDialog {
		private IContainer components;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
			this.mOK = new System.Windows.Forms.Button();
			this.mCancel = new System.Windows.Forms.Button();
			this.mLabel = new System.Windows.Forms.Label();
			this.mTable = new TELTATRO.EpubExplorerKit.TopicsCustomDataGridView();
			this.mLinear = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.mTable)).BeginInit();
			this.SuspendLayout();
			//
			// mOK
			//
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mOK.Location = new System.Drawing.Point(257, 361);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(75, 23);
			this.mOK.TabIndex = 2;
			this.mOK.Text = "OK";
			//
			// mCancel
			//
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(339, 361);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(75, 23);
			this.mCancel.TabIndex = 3;
			this.mCancel.Text = "Cancel";
			//
			// mLabel
			//
			this.mLabel.AutoSize = true;
			this.mLabel.Location = new System.Drawing.Point(13, 9);
			this.mLabel.Name = "mLabel";
			this.mLabel.Size = new System.Drawing.Size(47, 13);
			this.mLabel.TabIndex = 0;
			this.mLabel.Text = "Chapter:";
			//
			// mTable
			//
			this.mTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mTable.AutoPatchHeaderCellsWithNonBreakingSpaces = true;
			this.mTable.AutoSelectOnRightClick = true;
			this.mTable.BackgroundColor = System.Drawing.Color.White;
			this.mTable.BorderColor = System.Drawing.Color.DarkGray;
			this.mTable.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.mTable.DisplayRowIndeces = false;
			this.mTable.Editor = null;
			this.mTable.HandleClipboardCommands = true;
			this.mTable.ListValueColumn = null;
			this.mTable.Location = new System.Drawing.Point(16, 25);
			this.mTable.Name = "mTable";
			this.mTable.RemoveRowsOnDelete = false;
			this.mTable.RemoveSelectedRowsOnDelete = false;
			this.mTable.RowIndexFormat = new StringFormat() {
                    Alignment = StringAlignment.Far, HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None, LineAlignment = StringAlignment.Center,
                    Trimming = StringTrimming.Character
                };
			this.mTable.RowIndexFormatRightMargin = 5;
			this.mTable.Size = new System.Drawing.Size(398, 330);
			this.mTable.SupportsFind = false;
			this.mTable.SupportsReplace = false;
			this.mTable.SyncXml = false;
			this.mTable.SyncXmlChild = "Node";
			this.mTable.SyncXmlFromChildValues = false;
			this.mTable.SyncXmlRoot = "Root";
			this.mTable.TabIndex = 4;
			this.mTable.WithinInit = false;
			//
			// mLinear
			//
			this.mLinear.AutoSize = true;
			this.mLinear.Location = new System.Drawing.Point(16, 367);
			this.mLinear.Name = "mLinear";
			this.mLinear.Size = new System.Drawing.Size(55, 17);
			this.mLinear.TabIndex = 9;
			this.mLinear.Text = "Linear";
			this.mLinear.UseVisualStyleBackColor = true;
			//
			// EditSpineEntryDialog
			//
			this.AcceptButton = this.mOK;
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(426, 396);
			this.Controls.Add(this.mLinear);
			this.Controls.Add(this.mTable);
			this.Controls.Add(this.mLabel);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mOK);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(239, 142);
			this.Name = "EditSpineEntryDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Select Chapter";
			((System.ComponentModel.ISupportInitialize)(this.mTable)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		public EpubExplorer Editor => FindCallerEditor() as EpubExplorer;

	    public EpubKit.EpubPackage Package => Editor.Package;

	    private System.Windows.Forms.Button mOK;
		private System.Windows.Forms.Button mCancel;
		private System.Windows.Forms.Label mLabel;
		private TopicsCustomDataGridView mTable;
		private System.Windows.Forms.CheckBox mLinear;
	}
}
