/*
 * Asks for a new chapter's file name: StringResult prefills the box on init and receives its text
 * on accept. Validation checks that the text is a valid file name, adds the "htm" extension when
 * none is given, and rejects a name that already exists in the book's OPS folder.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.EpubKit;

namespace TELTATRO.EpubExplorerKit
{
    public partial class NewChapterDialog : Dialog
    {
        /// <summary>
        /// Resolves the book through the calling editor; this throws NullReferenceException if that
        /// editor is not an EpubExplorer.
        /// </summary>
        public EpubPackage Package
        {
            get { return (FindCallerEditor() as EpubExplorer).Package; }
        }

        public NewChapterDialog() 
        {
            InitializeComponent();
            HelpSystemCSHID = "New_Chapter_Dialog";
        }

        public override void InitLocalizedStrings()
        {
            base.InitLocalizedStrings();
            mOK.Text = SharedStrings.DialogOK;
            mCancel.Text = SharedStrings.DialogCancel;
            mLabel.Text = S.Get("Enter the name for the new chapter");
            Text = S.Get("New Chapter");
        }

        protected override void OnDialogInit(EventArgs e)
        {
            base.OnDialogInit(e);
            mName.Text = StringResult;
        }

        protected override void OnDialogVisible(EventArgs e)
        {
            base.OnDialogVisible(e);
            mName.Select();
        }

        protected override void OnAcceptInput(EventArgs e)
        {
            base.OnAcceptInput(e);
            StringResult = mName.Text;
        }

        protected override void OnValidateInput(CancelEventArgs e)
        {
            if (!ValidateFileName(mName, S.Get("Chapter name"), false))
            {
                e.Cancel = true;
                return;
            }

           Url url = new Url(GetControlString(mName));

            // For example, "intro" becomes "intro.htm", which is then looked up as a file in the
            // OPS folder.
            if (url.Extension == "")
                url.Extension = "htm";

            IUrl file = Package.ToOPSFile(url);
            if (Package.DoesFileExist(file))
            {
                // On a clash the message is reported, the box is marked invalid and closing is
                // cancelled.
                UA.Format(S.Get("The file {0} exists. Please enter another name"), url.ToString());
                UA.ReportException();
                ShowValidationError(mName);
                e.Cancel = true;
                return;
            }

            // The name with any added extension is written back into the box, which OnAcceptInput
            // copies into StringResult.
            mName.Text = url.ToString();

            base.OnValidateInput(e);

        }
    }
}
