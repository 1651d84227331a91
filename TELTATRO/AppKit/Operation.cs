using System;
using System.Collections.Generic;

namespace TELTATRO.AppKit
{
  /// <summary>
  /// One undoable user action of an editor: its changes, done in order and undone in reverse.
  /// </summary>
  public class Operation
  {
    readonly Editor mEditor;
    readonly List<Change> mChanges = new List<Change>();

    internal Operation(Editor editor, string name)
    {
      mEditor = editor;
      Name = name;
    }

    public string Name { get; private set; }

    public object SourceControl { get; set; }

    public object SelectionAfterDo { get; set; }

    public object SelectionAfterUndo { get; set; }

    public void AddChange(Change change)
    {
      mChanges.Add(change);
    }

    /// <summary>
    /// Runs the changes; on a failure the done ones are undone, the error is reported and false
    /// returned. On success the operation goes onto the editor's undo stack.
    /// </summary>
    public bool TryRunWithUI()
    {
      return mEditor.RunOperation(this);
    }

    internal void Do()
    {
      int done = 0;
      try
      {
        for (; done < mChanges.Count; done++)
          mChanges[done].Do();
      }
      catch
      {
        for (int i = done - 1; i >= 0; i--)
          mChanges[i].Undo();
        throw;
      }
    }

    internal void Undo()
    {
      for (int i = mChanges.Count - 1; i >= 0; i--)
        mChanges[i].Undo();
    }
  }
}
