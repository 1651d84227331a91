/*
 * A modal Yes/No form whose layout is worked out in Run from the message text. Message,
 * CheckBoxText and Caption must therefore be set before Run, and the check box state is read back
 * through CheckBoxChecked afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
  /// <summary>
  /// A Yes/No question with a check box (for example "Do this for all conflicts.").
  /// </summary>
  public class CheckBoxYesNoDialog : Form
  {
    readonly Label mMessage = new Label { Location = new Point(12, 12) };
    readonly CheckBox mCheckBox = new CheckBox { AutoSize = true };
    readonly Button mYes = new Button { DialogResult = DialogResult.Yes, Size = new Size(75, 23) };
    readonly Button mNo = new Button { DialogResult = DialogResult.No, Size = new Size(75, 23) };

    public CheckBoxYesNoDialog()
    {
      mYes.Text = S.Get("Yes");
      mNo.Text = S.Get("No");
      Controls.AddRange(new Control[] { mMessage, mCheckBox, mYes, mNo });
      AcceptButton = mYes;
      CancelButton = mNo;
      FormBorderStyle = FormBorderStyle.FixedDialog;
      MinimizeBox = false;
      MaximizeBox = false;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.CenterParent;
    }

    public string Caption { get => Text; set => Text = value; }

    public string CheckBoxText { get => mCheckBox.Text; set => mCheckBox.Text = value; }

    public string Message { get => mMessage.Text; set => mMessage.Text = value; }

    public bool CheckBoxChecked { get => mCheckBox.Checked; set => mCheckBox.Checked = value; }

    /// <summary>Yes, or No (also when the window is closed otherwise).</summary>
    public DialogResult Run(IWin32Window owner)
    {
      // The message wraps at 400 pixels and grows in height as needed.
      mMessage.Size = mMessage.GetPreferredSize(new Size(400, 0));
      // The content is at least 200 pixels wide. A 150-pixel message gives a width of 200, so No
      // ends at x 212 and the client area is 224 wide.
      int width = Math.Max(mMessage.Width, 200);
      mCheckBox.Location = new Point(12, mMessage.Bottom + 16);
      mNo.Location = new Point(12 + width - mNo.Width, mCheckBox.Bottom + 16);
      // Yes sits 6 pixels to the left of No, on the same row.
      mYes.Location = new Point(mNo.Left - 6 - mYes.Width, mNo.Top);
      ClientSize = new Size(width + 24, mNo.Bottom + 12);
      // Any result other than Yes, including Cancel from the window's close box, is returned as
      // No.
      return ShowDialog(owner) == DialogResult.Yes ? DialogResult.Yes : DialogResult.No;
    }
  }
}
