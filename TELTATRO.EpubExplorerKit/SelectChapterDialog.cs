/*
 * Lets the user pick a chapter of the caller editor's book and enter its title and class, with the
 * class defaulting to "chapter". The topics table is filled only once the dialog is shown, so a
 * URL set beforehand is held in mSelected and selected then. OK is refused while no row is
 * selected.
 */
using System;
using System.ComponentModel;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
namespace TELTATRO.EpubExplorerKit {
	public partial class SelectChapterDialog : Dialog {

		/// <summary>
		/// The last URL set through SelectedRelativeUrl, kept because the table is still empty
		/// before OnDialogVisible.
		/// </summary>
		private IUrl mSelected;

		public IUrl SelectedRelativeUrl {
			// Reads the table rather than mSelected, so it returns the row the user has selected
			// now, or null when none is.
			get { return mTable.SelectedRelativeUrl; }
			set {
				mSelected = value;
				mTable.SelectedRelativeUrl = value;
			}
		}

		public string ChapterTitle {
			get { return mTitle.Text; }
			set { mTitle.Text = value; }
		}

		public string NodeClass {
			get { return mClass.Text; }
			set { mClass.Text = value; }
		}

		public SelectChapterDialog() {
			InitializeComponent();
			HelpSystemCSHID = "Select_Chapter_Dialog";
			NodeClass = "chapter";
		}

		public override void InitLocalizedStrings() {
			base.InitLocalizedStrings();
			mOK.Text = SharedStrings.DialogOK;
			mCancel.Text = SharedStrings.DialogCancel;
			mLabel.Text = S.Get("Chapter:");
			mTitleLabel.Text = S.Get("Title:");
			mClassLabel.Text = S.Get("Class:");
			Text = S.Get("Select Chapter");
		}

		/// <summary>
		/// The table is filled once the dialog is visible; a URL set before is reapplied then.
		/// </summary>
		protected override void OnDialogVisible(EventArgs e) {
			base.OnDialogVisible(e);
			mTable.LoadTopics(Editor);
			// Going through the property stores mSelected again and selects that row in the table
			// that has just been filled.
			SelectedRelativeUrl = mSelected;
			mTable.Focus();
		}

		protected override void OnValidateInput(CancelEventArgs e) {
			// OK stays blocked while no chapter row is selected.
			if (SelectedRelativeUrl == null) {
				UA.Format(S.Get("Select a chapter, please"));
				UA.ReportException();
				e.Cancel = true;
			} else {
				base.OnValidateInput(e);
			}
		}
	}
}
