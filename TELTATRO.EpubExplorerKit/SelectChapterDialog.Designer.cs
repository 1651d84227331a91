using System.Drawing;
using System.Windows.Forms;
namespace TELTATRO.EpubExplorerKit {
	partial class SelectChapterDialog {
		private void InitializeComponent() {
			this.mOK = new Button();
			this.mCancel = new Button();
			this.mLabel = new Label();
			this.mTable = new TopicsCustomDataGridView();
			this.mTitleLabel = new Label();
			this.mTitle = new TextBox();
			this.mClassLabel = new Label();
			this.mClass = new TextBox();
			this.SuspendLayout();
			this.mOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.mOK.Location = new Point(257, 361);
			this.mOK.Size = new Size(75, 23);
			this.mOK.Text = "OK";
			this.mCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.mCancel.DialogResult = DialogResult.Cancel;
			this.mCancel.Location = new Point(339, 361);
			this.mCancel.Size = new Size(75, 23);
			this.mCancel.Text = "Cancel";
			this.mLabel.AutoSize = true;
			this.mLabel.Location = new Point(13, 9);
			this.mLabel.Text = "Chapter:";
			this.mTable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.mTable.Location = new Point(16, 25);
			this.mTable.Size = new Size(398, 270);
			this.mTitleLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.mTitleLabel.AutoSize = true;
			this.mTitleLabel.Location = new Point(13, 307);
			this.mTitleLabel.Text = "Title:";
			this.mTitle.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.mTitle.Location = new Point(70, 304);
			this.mTitle.Size = new Size(344, 20);
			this.mClassLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.mClassLabel.AutoSize = true;
			this.mClassLabel.Location = new Point(13, 333);
			this.mClassLabel.Text = "Class:";
			this.mClass.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.mClass.Location = new Point(70, 330);
			this.mClass.Size = new Size(344, 20);
			this.AcceptButton = this.mOK;
			this.CancelButton = this.mCancel;
			this.ClientSize = new Size(426, 396);
			this.Controls.AddRange(new Control[] { this.mTitle, this.mTitleLabel, this.mClass, this.mClassLabel, this.mTable, this.mLabel, this.mCancel, this.mOK });
			this.MinimizeBox = false;
			this.MinimumSize = new Size(239, 200);
			this.Name = "SelectChapterDialog";
			this.SizeGripStyle = SizeGripStyle.Show;
			this.Text = "Select Chapter";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public EpubExplorer Editor => FindCallerEditor() as EpubExplorer;

		private Button mOK;
		private Button mCancel;
		private Label mLabel;
		private TopicsCustomDataGridView mTable;
		private Label mTitleLabel;
		private TextBox mTitle;
		private Label mClassLabel;
		private TextBox mClass;
	}
}
