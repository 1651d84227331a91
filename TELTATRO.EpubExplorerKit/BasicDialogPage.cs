/*
 * Binds three text boxes to the book's dc:title, dc:creator and dc:language, with each box's
 * PropertyPath kept in its Tag. Edits flow out through the Validated handler to the editor found
 * from Caller. Values flow back in through LoadFields, which runs when the page is activated and
 * after every operation is done or undone, so the boxes follow undo and redo. Reads go through
 * StoredValue, which turns a missing or non-string value into "".
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.EpubExplorerKit
{
    /// <summary>
    /// The start page: the book's title, author and language (dc:title, dc:creator, dc:language),
    /// each change one undoable operation.
    /// </summary>
    public class BasicDialogPage : Dialog
    {
        private TextBox mTitle = new TextBox();
        private TextBox mAuthor = new TextBox();
        private TextBox mLanguage = new TextBox();
        private Label mTitleLabel = new Label();
        private Label mAuthorLabel = new Label();
        private Label mLanguageLabel = new Label();

        public BasicDialogPage()
        {
            ClientSize = new Size(418, 240);
            Text = "Basic";
            // Rows sit 27 pixels apart (13, 40, 67), and each label is placed 3 pixels lower than
            // its box so the texts line up.
            AddField(mTitleLabel, mTitle, "dc:title", 13);
            AddField(mAuthorLabel, mAuthor, "dc:creator", 40);
            AddField(mLanguageLabel, mLanguage, "dc:language", 67);
        }

        public EpubExplorer Editor
        {
            // Looked up on every use through Caller, so it is null until Caller is set, or when
            // Caller leads to no EpubExplorer.
            get { return CommandRouter.FindEditor(Caller) as EpubExplorer; }
        }

        private void AddField(Label label, TextBox box, string element, int top)
        {
            label.Location = new Point(12, top + 3);
            label.AutoSize = true;
            box.Location = new Point(100, top);
            box.Size = new Size(306, 20);
            box.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // Both the Validated handler and StoredValue cast this Tag back to a PropertyPath, so
            // it must stay a PropertyPath.
            box.Tag = new PropertyPath("child", element);
            // A changed value is written when the box loses focus (or the page validates).
            box.Validated += (sender, e) =>
            {
                // Comparing with the stored value means that a focus change without an edit
                // creates no operation and no undo entry.
                if (!ReadOnly && Editor != null && box.Text != StoredValue(box))
                    Editor.SetProperty((PropertyPath)box.Tag, box.Text);
            };
            Controls.Add(label);
            Controls.Add(box);
        }

        /// <summary>The book's value of the box's property ("" when absent).</summary>
        private string StoredValue(TextBox box)
        {
            // Only called after the callers have checked that Editor is not null.
            return Editor.TryGetProperty((PropertyPath)box.Tag, "") as string ?? "";
        }

        public override void InitLocalizedStrings()
        {
            base.InitLocalizedStrings();
            mTitleLabel.Text = S.Get("Title:");
            mAuthorLabel.Text = S.Get("Author:");
            mLanguageLabel.Text = S.Get("Language:");
            Text = S.Get("Basic");
        }

        protected void LoadFields()
        {
            // In preview, or without an editor, the boxes keep whatever text they already show.
            if (PreviewMode || Editor == null)
                return;
            foreach (TextBox box in new[] { mTitle, mAuthor, mLanguage })
            {
                box.Text = StoredValue(box);
                // The page's ReadOnly is copied to the boxes on every load, so a change to it
                // shows at the next activation or operation.
                box.ReadOnly = ReadOnly;
            }
        }

        protected override void OnDialogActivated(EventArgs e)
        {
            base.OnDialogActivated(e);
            LoadFields();
        }

        public override void OnAfterDoOperation(Operation op)
        {
            base.OnAfterDoOperation(op);
            LoadFields();
        }

        public override void OnAfterUndoOperation(Operation op)
        {
            base.OnAfterUndoOperation(op);
            // Undoing a title change writes the old title back into its box here.
            LoadFields();
        }
    }
}
