namespace TELTATRO.AppKit
{
  /// <summary>
  /// One undoable step of an Operation.
  /// </summary>
  public abstract class Change
  {
    public abstract void Do();

    public abstract void Undo();
  }
}
