using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
  /// <summary>
  /// Base of every dialog and property page: run modally with Run, or hosted by an editor through
  /// InitPage, ActivatePage and UpdatePageUI.
  /// </summary>
  public class Dialog : Form
  {
    const string FileDialogsKey = @"Software\TELTATRO\FileDialogs";
    bool mInitialised;
    readonly Timer mUpdateTimer = new Timer { Interval = 100 };

    public Dialog()
    {
      StartPosition = FormStartPosition.CenterParent;
      ShowInTaskbar = false;
      mUpdateTimer.Tick += (s, e) => { if (Visible) OnUpdateUI(null); };
    }

    /// <summary>The window or editor the dialog was opened from.</summary>
    public object Caller { get; set; }

    public string StringResult { get; set; }

    public string HelpSystemCSHID { get; set; }

    public bool PreviewMode { get; set; }

    public bool ReadOnly { get; set; }

    public DialogResult Run(IWin32Window owner)
    {
      Caller = owner;
      Init();
      return ShowDialog(owner);
    }

    public void InitPage(object caller, bool readOnly)
    {
      Caller = caller;
      ReadOnly = readOnly;
      Init();
    }

    public void ActivatePage()
    {
      OnDialogActivated(EventArgs.Empty);
    }

    public void UpdatePageUI()
    {
      OnUpdateUI(null);
    }

    void Init()
    {
      if (mInitialised)
        return;
      mInitialised = true;
      InitLocalizedStrings();
      RouteButtonClicks(this);
      OnDialogInit(EventArgs.Empty);
      mUpdateTimer.Start();
    }

    void RouteButtonClicks(Control parent)
    {
      foreach (Control c in parent.Controls)
      {
        if (c is Button)
        {
          c.Click += (s, e) => OnControlClicked((Control)s);
          // Mono draws no text on a button shorter than its text needs (the 21-pixel designer buttons).
          c.Height = Math.Max(c.Height, c.Font.Height + 10);
        }
        RouteButtonClicks(c);
      }
    }

    public Editor FindCallerEditor()
    {
      return CommandRouter.FindEditor(Caller);
    }

    public virtual void InitLocalizedStrings()
    {
    }

    protected virtual void OnDialogInit(EventArgs e)
    {
    }

    protected virtual void OnDialogVisible(EventArgs e)
    {
    }

    protected virtual void OnDialogActivated(EventArgs e)
    {
    }

    protected virtual void OnValidateInput(CancelEventArgs e)
    {
    }

    protected virtual void OnAcceptInput(EventArgs e)
    {
    }

    /// <summary>
    /// A button was clicked; true when handled. The accept button validates, accepts and closes.
    /// </summary>
    protected virtual bool OnControlClicked(Control c)
    {
      if (c != AcceptButton)
        return false;
      CancelEventArgs e = new CancelEventArgs();
      OnValidateInput(e);
      if (!e.Cancel)
      {
        OnAcceptInput(EventArgs.Empty);
        DialogResult = DialogResult.OK;
      }
      return true;
    }

    protected virtual void OnUpdateUI(Control c)
    {
    }

    public virtual void OnAfterDoOperation(Operation op)
    {
    }

    public virtual void OnAfterUndoOperation(Operation op)
    {
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      OnDialogVisible(e);
    }

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated(e);
      // A hosted page is activated by its editor (ActivatePage).
      if (TopLevel)
        OnDialogActivated(e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        mUpdateTimer.Dispose();
      base.Dispose(disposing);
    }

    /// <summary>
    /// False (after telling why and marking the box) when the box is empty, unless allowed, or
    /// holds a character that a file name may not have.
    /// </summary>
    protected bool ValidateFileName(TextBox box, string label, bool allowEmpty)
    {
      string name = GetControlString(box);
      if (name.Length == 0 && !allowEmpty)
        UA.Format(S.Get("{0} must not be empty."), label);
      else if (name.Any(ch => ch < ' ' || "\"<>|:*?\\/".IndexOf(ch) >= 0))
        UA.Format(S.Get("{0} must not contain any of these characters: \" < > | : * ? \\ /"), label);
      else
        return true;
      UA.ReportException();
      ShowValidationError(box);
      return false;
    }

    protected string GetControlString(Control c)
    {
      return c.Text.Trim();
    }

    protected void ShowValidationError(Control c)
    {
      c.Focus();
      (c as TextBoxBase)?.SelectAll();
    }

    protected DataGridViewRow AddRow(DataGridView table)
    {
      return table.Rows[table.Rows.Add()];
    }

    /// <summary>Opens the dialog in the folder last stored under this name.</summary>
    public static void RestoreNamedFileDialog(CommonDialog dlg, string name)
    {
      using (RegistryKey key = Registry.CurrentUser.OpenSubKey(FileDialogsKey))
      {
        string folder = key?.GetValue(name) as string;
        if (folder == null)
          return;
        if (dlg is FileDialog)
          ((FileDialog)dlg).InitialDirectory = folder;
        else if (dlg is FolderBrowserDialog)
          ((FolderBrowserDialog)dlg).SelectedPath = folder;
      }
    }

    /// <summary>Stores the folder of the dialog's choice under this name.</summary>
    public static void StoreNamedFileDialog(CommonDialog dlg, string name)
    {
      string folder = null;
      if (dlg is FileDialog && ((FileDialog)dlg).FileName.Length > 0)
        folder = Path.GetDirectoryName(((FileDialog)dlg).FileName);
      else if (dlg is FolderBrowserDialog)
        folder = ((FolderBrowserDialog)dlg).SelectedPath;
      if (string.IsNullOrEmpty(folder))
        return;
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(FileDialogsKey))
        key.SetValue(name, folder);
    }

    /// <summary>Appends "label (*.a;*.b)|*.a;*.b" to the dialog's filter.</summary>
    public static void AddFilterExtensionList(FileDialog dlg, string label, string extensions)
    {
      string patterns = string.Join(";", extensions.Split(';').Select(ext => "*." + ext));
      string entry = label + " (" + patterns + ")|" + patterns;
      dlg.Filter = string.IsNullOrEmpty(dlg.Filter) ? entry : dlg.Filter + "|" + entry;
    }
  }
}
