/*
 * A form that edits one file. Open calls Init once and then the OpenCore and OnOpened hooks.
 * OpenFileArchive records the original, which starts the rename watcher and sets the title, then
 * takes an optional working copy and opens it as an exclusive package. Edits run as Operations
 * through RunOperation, Undo and Redo; while their changes run, mRunning tells the file-set
 * handler to ignore the package writes they cause. Any operation that is done or undone marks the
 * editor Modified and calls OnAfterOperation. Dispose unhooks the shared FileSet event, stops the
 * watcher, closes the package and deletes the working copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.FilePackageKit;

namespace TELTATRO.AppKit
{
  /// <summary>
  /// A window editing one file: opens it (as a package for archives), saves it, keeps the undo and
  /// redo stacks of its operations and follows the original when it is renamed on disk.
  /// </summary>
  public class Editor : Form
  {
    readonly ToolStrip mToolStrip = new ToolStrip { Dock = DockStyle.Top };
    readonly Stack<Operation> mUndo = new Stack<Operation>();
    readonly Stack<Operation> mRedo = new Stack<Operation>();
    /// <summary>
    /// Kept in a field so that Dispose can remove the same delegate from the shared FileSet event.
    /// </summary>
    readonly EventHandler<FileSetEventArgs> mFileSetHandler;
    FileSystemWatcher mWatcher;
    bool mInitDone;
    bool mRunning;
    bool mReadOnly;
    bool mModified;
    IUrl mOriginalUrl;
    /// <summary>
    /// The original's "length@ticks" stamp, refreshed on its own Changed and Created events, used
    /// to recognise it when Mono reports a rename as a new file.
    /// </summary>
    string mOriginalStamp;

    public Editor()
    {
      ClientSize = new System.Drawing.Size(640, 480);
      mFileSetHandler = (s, e) =>
      {
        // FileSet may be raised on another thread; the handling is moved onto the window's thread.
        if (InvokeRequired)
          BeginInvoke((Action)(() => OnMainThreadFileSetEvent(e)));
        else
          OnMainThreadFileSetEvent(e);
      };
      FileSystem.Shared.FileSet += mFileSetHandler;
    }

    public IUrl CurrentUrl { get; protected set; }

    /// <summary>The file the user opened; the title shows its name.</summary>
    public IUrl CurrentOriginalUrl
    {
      get { return mOriginalUrl; }
      // Assigning a new original rebuilds the watcher for the new path and refreshes the title;
      // assigning null stops the watching.
      protected set
      {
        mOriginalUrl = value;
        WatchOriginal();
        UpdateTitle();
      }
    }

    public IFilePackage FileArchive { get; protected set; }

    /// <summary>A working copy, deleted when the window closes.</summary>
    public IUrl DeleteOnCloseUrl { get; protected set; }

    public string HelpSystemCSHID { get; set; }

    public bool ReadOnly
    {
      get { return mReadOnly; }
      set
      {
        mReadOnly = value;
        UpdateToolStrip();
      }
    }

    public bool Modified
    {
      get { return mModified; }
      set
      {
        mModified = value;
        UpdateTitle();
      }
    }

    public virtual string RegistryRoot
    {
      get { return GetType().Name; }
    }

    public virtual string TypeLabel
    {
      get { return S.Get("File"); }
    }

    public void Open(IUrl url)
    {
      if (!mInitDone)
        Init();
      OpenCore(url);
      OnOpened();
    }

    protected virtual void OpenCore(IUrl url)
    {
    }

    protected virtual void OnOpened()
    {
    }

    public virtual void Init()
    {
      mInitDone = true;
      BuildStandardToolStripItems(mToolStrip);
      Controls.Add(mToolStrip);
      UpdateToolStrip();
    }

    protected virtual void BuildStandardToolStripItems(ToolStrip strip)
    {
      // The second argument marks commands that write: Save, Undo and Redo are disabled in a
      // read-only editor, while Save As and Save Copy To stay enabled.
      new EditorCommand(S.Get("Save"), true, e => e.Save()).AddTo(this, strip);
      new EditorCommand(S.Get("Save As..."), false, e => e.RunSaveAs(false)).AddTo(this, strip);
      new EditorCommand(S.Get("Save Copy To..."), false, e => e.RunSaveAs(true)).AddTo(this, strip);
      Command.AddSeparatorTo(strip);
      new EditorCommand(S.Get("Undo"), true, e => e.Undo()).AddTo(this, strip);
      new EditorCommand(S.Get("Redo"), true, e => e.Redo()).AddTo(this, strip);
    }

    void UpdateToolStrip()
    {
      // Only EditorCommand items are touched; any other strip item keeps its enabled state.
      foreach (ToolStripItem item in mToolStrip.Items)
        if (item.Tag is EditorCommand && ((EditorCommand)item.Tag).Writes)
          item.Enabled = !ReadOnly;
    }

    void UpdateTitle()
    {
      // For example "File - book.epub*" while modified; before an original is set, the text is
      // left as it is.
      if (CurrentOriginalUrl != null)
        Text = TypeLabel + " - " + CurrentOriginalUrl.Name + (Modified ? "*" : "");
    }

    protected virtual IUrl CopyBeforeOpen(IUrl url)
    {
      return url;
    }

    protected virtual IFilePackage OpenFilePackage(IUrl url)
    {
      // FileShare.None keeps the package exclusive while it is open.
      return FileSystem.OpenPackage(url, FileAccess.ReadWrite, FileShare.None);
    }

    protected void OpenFileArchive(IUrl url)
    {
      // The original is set first, for the title and watcher; the package is then opened on
      // CurrentUrl, which may be a working copy.
      CurrentOriginalUrl = url;
      CurrentUrl = CopyBeforeOpen(url);
      FileArchive = OpenFilePackage(CurrentUrl);
    }

    protected void CloseFileArchive()
    {
      if (FileArchive == null)
        return;
      FileArchive.Close();
      FileArchive = null;
    }

    public virtual bool SaveTo(IUrl url)
    {
      return true;
    }

    public void Save()
    {
      // Modified is cleared only when SaveTo reports success.
      if (SaveTo(CurrentUrl))
        Modified = false;
    }

    void RunSaveAs(bool copyTo)
    {
      using (SaveFileDialog dlg = new SaveFileDialog())
      {
        if (copyTo)
          InitSaveToFileDialog(dlg);
        else
          InitSaveFileDialog(dlg);
        dlg.FileName = CurrentOriginalUrl.Name;
        if (dlg.ShowDialog(this) != DialogResult.OK)
          return;
        IUrl target = new Url(dlg.FileName);
        if (!SaveTo(target))
          return;
        // A working copy holds the saved state, and a read-only editor's file is the book as it
        // stands: either becomes the target file.
        if (DeleteOnCloseUrl != null || ReadOnly)
        {
          // The package is released so the copy is a complete archive, and the finally block
          // reopens it even when the copy throws.
          FileArchive.CloseInternal();
          try
          {
            FileSystem.CopyFile(CurrentUrl, target);
          }
          finally
          {
            FileArchive.ReopenInternal();
          }
        }
        // Save Copy To keeps the original and the modified flag; Save As switches the editor to
        // the target.
        if (!copyTo)
        {
          CurrentOriginalUrl = target;
          Modified = false;
        }
      }
    }

    protected virtual void InitSaveFileDialog(SaveFileDialog dlg)
    {
    }

    protected virtual void InitSaveToFileDialog(SaveFileDialog dlg)
    {
    }

    public virtual bool OnCommand(CommandContext cc)
    {
      return false;
    }

    void WatchOriginal()
    {
      if (mWatcher != null)
        mWatcher.Dispose();
      mWatcher = null;
      if (mOriginalUrl == null)
        return;
      // Full paths are used so the comparisons with the watcher's event paths match.
      string path = Path.GetFullPath(mOriginalUrl.ToFileSystemPath());
      string folder = Path.GetDirectoryName(path);
      // With no folder, no watcher is created and renames are not followed.
      if (!Directory.Exists(folder))
        return;
      mOriginalStamp = Stamp(path);
      mWatcher = new FileSystemWatcher(folder) { NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite };
      Action<RenamedEventArgs> follow = e =>
      {
        // Watcher events arrive on another thread; the rename is handed to the window's thread,
        // and only once its handle exists.
        if (Path.GetFullPath(e.OldFullPath) == path && IsHandleCreated)
          BeginInvoke((Action)(() => OnFileRenamedOutside(e)));
      };
      mWatcher.Renamed += (s, e) => follow(e);
      mWatcher.Changed += (s, e) => { if (e.FullPath == path) mOriginalStamp = Stamp(path); };
      // Mono reports a rename as Deleted + Created: a new file with the original's size and time
      // while the original is gone is the original renamed.
      mWatcher.Created += (s, e) =>
      {
        // If the original reappears, only its stamp is refreshed. Otherwise a new file whose stamp
        // matches the missing original is followed: for example, 2048 bytes at the same write time
        // becomes a rename from the old name to the new one.
        if (e.FullPath == path)
          mOriginalStamp = Stamp(path);
        else if (!File.Exists(path) && Stamp(e.FullPath) == mOriginalStamp)
          follow(new RenamedEventArgs(WatcherChangeTypes.Renamed, folder, e.Name, Path.GetFileName(path)));
      };
      mWatcher.EnableRaisingEvents = true;
    }

    static string Stamp(string path)
    {
      FileInfo info = new FileInfo(path);
      // A missing file gives null.
      return info.Exists ? info.Length + "@" + info.LastWriteTimeUtc.Ticks : null;
    }

    /// <summary>The original was renamed on disk: the editor follows it.</summary>
    public virtual void OnFileRenamedOutside(RenamedEventArgs e)
    {
      CurrentOriginalUrl = new Url(e.FullPath);
    }

    /// <summary>
    /// An entry of the open package was written or removed outside this editor's operations.
    /// </summary>
    public virtual void OnMainThreadFileSetEvent(FileSetEventArgs e)
    {
      // Ignored while this editor's own changes run, when no package is open, and for entries of
      // any other archive.
      if (mRunning || FileArchive == null || !e.Url.IsZipEntry || !e.Url.ZipArchiveUrl.Equals(FileArchive.SourceUrl))
        return;
      Modified = true;
      ReloadView();
    }

    /// <summary>Shows the document again after it changed from outside.</summary>
    protected virtual void ReloadView()
    {
    }

    public Operation StartOperation(string name)
    {
      return new Operation(this, name);
    }

    internal bool RunOperation(Operation op)
    {
      // A failed Do leaves both stacks as they were; a successful one clears the redo stack, so a
      // new operation discards redo history.
      if (!RunChanges(op.Do))
        return false;
      mUndo.Push(op);
      mRedo.Clear();
      AfterOperation(op, false);
      return true;
    }

    public void Undo()
    {
      Step(mUndo, mRedo, true);
    }

    public void Redo()
    {
      Step(mRedo, mUndo, false);
    }

    /// <summary>Undoes (or redoes) the top operation of one stack and moves it onto the other.</summary>
    void Step(Stack<Operation> from, Stack<Operation> to, bool undo)
    {
      // The operation is peeked and popped only after it succeeds. With an undo stack of [A, B], a
      // failed undo of B keeps it there, while success leaves [A] with B on the redo stack.
      if (from.Count == 0 || !RunChanges(undo ? (Action)from.Peek().Undo : from.Peek().Do))
        return;
      Operation op = from.Pop();
      to.Push(op);
      AfterOperation(op, undo);
    }

    bool RunChanges(Action run)
    {
      // Set for the whole run so FileSet events handled during it are not taken as outside edits;
      // the finally block resets it even when a change throws.
      mRunning = true;
      try
      {
        run();
        return true;
      }
      catch (Exception e)
      {
        UA.ReportException(e);
        return false;
      }
      finally
      {
        mRunning = false;
      }
    }

    void AfterOperation(Operation op, bool undone)
    {
      // Undo also sets Modified, so undoing back to the saved state still shows the asterisk.
      Modified = true;
      OnAfterOperation(op, undone);
    }

    /// <summary>After an operation was done (or redone) or undone.</summary>
    protected virtual void OnAfterOperation(Operation op, bool undone)
    {
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // The event is static and shared, so a disposed window would otherwise still receive it.
        FileSystem.Shared.FileSet -= mFileSetHandler;
        if (mWatcher != null)
          mWatcher.Dispose();
        // The package is closed first because it holds the working copy with FileShare.None.
        CloseFileArchive();
        if (DeleteOnCloseUrl != null)
          FileSystem.DeleteFile(DeleteOnCloseUrl);
        DeleteOnCloseUrl = null;
      }
      base.Dispose(disposing);
    }

    /// <summary>The standard tool strip commands; Writes: disabled in a read-only editor.</summary>
    class EditorCommand : Command
    {
      readonly string mText;
      /// <summary>
      /// Runs against cc.Editor, the editor that CommandRouter passes in, unless that editor's
      /// OnCommand handles the command first.
      /// </summary>
      readonly Action<Editor> mRun;

      public EditorCommand(string text, bool writes, Action<Editor> run)
      {
        mText = text;
        Writes = writes;
        mRun = run;
      }

      public bool Writes { get; private set; }

      public override string Text
      {
        get { return mText; }
      }

      public override void Execute(CommandContext cc)
      {
        mRun(cc.Editor);
      }
    }
  }
}
