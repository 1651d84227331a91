/*
 * Drives the undo machinery with recording changes: each Rec logs its Do and Undo, or throws from
 * Do, so the log shows the exact order in which operations run, roll back and replay.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TELTATRO.AppKit;
using Xunit;

public class EditorTests
{
  class Rec : Change
  {
    readonly List<string> mLog; readonly string mName; readonly bool mFail;
    public Rec(List<string> log, string name, bool fail = false) { mLog = log; mName = name; mFail = fail; }
    /// <summary>
    /// A failing Rec throws before logging, so it never appears as done.
    /// </summary>
    public override void Do() { if (mFail) throw new InvalidOperationException("broken"); mLog.Add("do " + mName); }
    public override void Undo() { mLog.Add("undo " + mName); }
  }

  static bool Run(Editor ed, params Change[] changes)
  {
    Operation op = ed.StartOperation("op");
    foreach (Change c in changes)
      op.AddChange(c);
    return op.TryRunWithUI();
  }

  [Fact]
  public void FailedOperationUndoesDoneChangesAndStaysOffTheUndoStack()
  {
    var log = new List<string>();
    using (var ed = new Editor())
    {
      Assert.True(Run(ed, new Rec(log, "a")));
      bool reported = false;
      Modal.Answer(f => { reported = true; Modal.Click("OK")(f); });
      // x fails after b and c ran; they are undone in reverse, the error is shown modally, and the
      // failed operation is not kept, so the next Undo reaches a.
      Assert.False(Run(ed, new Rec(log, "b"), new Rec(log, "c"), new Rec(log, "x", true)));
      Assert.True(reported);
      ed.Undo();
      Assert.Equal(new[] { "do a", "do b", "do c", "undo c", "undo b", "undo a" }, log);
    }
  }

  [Fact]
  public void UndoAndRedoFollowTheStacks()
  {
    var log = new List<string>();
    using (var ed = new Editor())
    {
      Run(ed, new Rec(log, "a"), new Rec(log, "b"));
      Run(ed, new Rec(log, "c"));
      log.Clear();
      ed.Undo();
      ed.Undo();
      ed.Redo();
      // Undo runs an operation's changes last to first; Redo replays them first to last.
      Assert.Equal(new[] { "undo c", "undo b", "undo a", "do a", "do b" }, log);
      // A new operation clears the redo stack.
      Run(ed, new Rec(log, "d"));
      log.Clear();
      ed.Redo();
      Assert.Empty(log);
      Assert.True(ed.Modified);
    }
  }

  [Fact]
  public void FindEditorFollowsADialogsCaller()
  {
    using (var ed = new Editor())
    using (var dlg = new Dialog())
    {
      var panel = new Panel();
      ed.Controls.Add(panel);
      var box = new TextBox();
      dlg.Controls.Add(box);
      // The box lives in a dialog outside the editor; once Caller points into the editor, the
      // lookup follows it.
      Assert.Null(CommandRouter.FindEditor(box));
      dlg.Caller = panel;
      Assert.Same(ed, CommandRouter.FindEditor(box));
    }
  }
}
