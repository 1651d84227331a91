/*
 * Shows a small dialog that asks for the name of a duplicated chapter and returns it through
 * StringResult. The box starts with whatever StringResult already holds. Validation checks the
 * text as a file name and adds an "htm" extension when there is none. It then rejects names whose
 * OPS path already exists in the package. On success the normalized name is written back into the
 * box, and OnAcceptInput copies it into StringResult.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.EpubKit;

namespace TELTATRO.EpubExplorerKit
{
	public class DuplicateChapterDialog : Dialog
	{
		private IContainer components = null;
		private Button mOK;
		private Button mCancel;
		private Label mLabel;
		private TextBox mName;

		/// <summary>
		/// Targeted topics package.
		/// </summary>
		public EpubPackage Package
		{
			// The package is looked up through the calling editor on every access, not stored in
			// the dialog, so it always reflects the editor that opened it.
			get { return (FindCallerEditor () as EpubExplorer).Package; }
		}

		/// <summary>
		/// Initializes a new instance of the DuplicateChapterDialog class.
		/// </summary>
		public DuplicateChapterDialog ()
		{
			InitializeComponent ();
			HelpSystemCSHID = "Duplicate_Chapter_Dialog";
		}

		/// <summary>
		/// Initializes controls and information about this dialog box.
		/// </summary>
		public override void InitLocalizedStrings ()
		{
			base.InitLocalizedStrings ();

			mOK.Text = SharedStrings.DialogOK;
			mCancel.Text = SharedStrings.DialogCancel;
			mLabel.Text = S.Get (79, "Enter the name for the new chapter");
			Text = S.Get (80, "Duplicate Chapter");
		}

		/// <summary>
		/// Raise the OnDialogInit event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDialogInit (EventArgs e)
		{
			base.OnDialogInit (e);

			// Seeding from StringResult lets the caller propose a default name before the dialog
			// is shown.
			mName.Text = StringResult;
		}

		/// <summary>
		/// Raise the OnDialogVisible event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDialogVisible (EventArgs e)
		{
			base.OnDialogVisible (e);

			// Focus is given to the name box only once the dialog is visible, so the user can type
			// straight away.
			mName.Select ();
		}

		/// <summary>
		/// Raise the OnAcceptInput event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnAcceptInput (EventArgs e)
		{
			base.OnAcceptInput (e);

			// This reads the box text, which validation may already have rewritten with an added
			// extension, so StringResult gets the normalized name.
			StringResult = mName.Text;
		}

		/// <summary>
		/// Raise the OnValidateInput event.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnValidateInput (CancelEventArgs e)
		{
			// A failed file-name check cancels the event, which keeps the dialog open and skips
			// the duplicate check below.
			if (!ValidateFileName (mName, S.Get (77, "Chapter name"), false))
			{
				e.Cancel = true;
			}
			else
			{
				Url url = new Url (GetControlString (mName));

				// An empty extension gets "htm", so "intro" becomes "intro.htm", while
				// "intro.xhtml" is kept as typed.
				if (url.Extension == "")
				{
					url.Extension = "htm";
				}

				// The existence test uses the name mapped into the package's OPS folder, not the
				// raw text, so it compares against where the chapter file would actually live.
				IUrl urlOPS = Package.ToOPSFile (url);

				if (Package.DoesFileExist (urlOPS))
				{
					// The message quotes the name with any added extension, so the user sees the
					// exact file that clashes.
					UA.Format (S.Get (78, "The file {0} exists. Please enter another name"), url.ToString ());
					UA.ReportException ();

					// The box is marked as the source of the error and the event is cancelled, so
					// the user can retype without the dialog closing.
					ShowValidationError (mName);

					e.Cancel = true;
				}
				else
				{
					// The normalized name is written back before base validation runs, so the
					// extension added above is what OnAcceptInput later stores.
					mName.Text = url.ToString ();

					base.OnValidateInput (e);
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose (bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose ();
			}

			base.Dispose (disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent ()
		{
			this.mOK = new System.Windows.Forms.Button();
			this.mCancel = new System.Windows.Forms.Button();
			this.mLabel = new System.Windows.Forms.Label();
			this.mName = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// mOK
			// 
			this.mOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mOK.Location = new System.Drawing.Point(257, 107);
			this.mOK.Name = "mOK";
			this.mOK.Size = new System.Drawing.Size(75, 23);
			this.mOK.TabIndex = 2;
			this.mOK.Text = "OK";
			// 
			// mCancel
			// 
			this.mCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom 
            | System.Windows.Forms.AnchorStyles.Right)));
			// Only the cancel button carries its own DialogResult; mOK has none here.
			this.mCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancel.Location = new System.Drawing.Point(339, 107);
			this.mCancel.Name = "mCancel";
			this.mCancel.Size = new System.Drawing.Size(75, 23);
			this.mCancel.TabIndex = 3;
			this.mCancel.Text = "Cancel";
			// 
			// mLabel
			// 
			this.mLabel.AutoSize = true;
			this.mLabel.Location = new System.Drawing.Point(13, 13);
			this.mLabel.Name = "mLabel";
			this.mLabel.Size = new System.Drawing.Size(174, 13);
			this.mLabel.TabIndex = 0;
			this.mLabel.Text = "Enter the name for the new chapter";
			// 
			// mName
			// 
			this.mName.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.mName.Location = new System.Drawing.Point(14, 38);
			this.mName.Name = "mName";
			this.mName.Size = new System.Drawing.Size(400, 20);
			this.mName.TabIndex = 1;
			// 
			// DuplicateChapterDialog
			// 
			this.AcceptButton = this.mOK;
			this.CancelButton = this.mCancel;
			this.ClientSize = new System.Drawing.Size(426, 142);
			this.Controls.Add(this.mName);
			this.Controls.Add(this.mLabel);
			this.Controls.Add(this.mCancel);
			this.Controls.Add(this.mOK);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(239, 142);
			this.Name = "DuplicateChapterDialog";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.Text = "Duplicate Chapter";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
