/*
 * Lets the user pick a chapter from a topics table and set a linear flag. A selection requested
 * before showing is held until the dialog becomes visible, when the table is filled and the
 * selection reapplied. Validation refuses an empty selection.
 */
using System;
using System.ComponentModel;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.EpubKit;
namespace TELTATRO.EpubExplorerKit {
	public partial class EditSpineEntryDialog : Dialog {

		/// <summary>
		/// Keeps the requested selection so OnDialogVisible can apply it again once the table has
		/// been loaded.
		/// </summary>
		private IUrl mSelected;

		public IUrl SelectedRelativeUrl {
			// Reads the table's live selection rather than mSelected, so it reflects the user's
			// choice.
			get { return mTable.SelectedRelativeUrl; }
			set {
				mSelected = value;
				mTable.SelectedRelativeUrl = value;
			}
		}

		public bool Linear {
			get { return mLinear.Checked; }
			set { mLinear.Checked = value; }
		}

		public EditSpineEntryDialog() {
			InitializeComponent();
			HelpSystemCSHID = "Select_Chapter_Dialog";
		}

		public override void InitLocalizedStrings() {
			base.InitLocalizedStrings();
			mOK.Text = SharedStrings.DialogOK;
			mCancel.Text = SharedStrings.DialogCancel;

			mLabel.Text = S.Get(82, "Chapter:");
			mLinear.Text = S.Get(83, "Linear");
			Text = S.Get(84, "Select Chapter");
		}

		protected override void OnDialogInit(EventArgs e) {
			base.OnDialogInit(e);
		}

		protected override void OnDialogVisible(EventArgs e) {
			base.OnDialogVisible(e);
			// The table is filled before the stored selection is reapplied to it.
			mTable.LoadTopics(Editor);
			SelectedRelativeUrl = mSelected;
			mTable.Focus();
		}

		protected override void OnAcceptInput(EventArgs e) {
			base.OnAcceptInput(e);
		}

		protected override void OnValidateInput(CancelEventArgs e) {
			// With no chapter selected, an error is reported and validation is cancelled.
			if (SelectedRelativeUrl == null) {
				UA.Format(S.Get(81, "Select a chapter, please"));
				UA.ReportException();
				e.Cancel = true;
			} else {
				base.OnValidateInput(e);
			}
		}
	}
}
