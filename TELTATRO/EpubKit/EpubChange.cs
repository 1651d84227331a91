using TELTATRO.AppKit;

namespace TELTATRO.EpubKit
{
  /// <summary>
  /// An undoable change of an eBook package.
  /// </summary>
  public abstract class EpubChange : Change
  {
    protected EpubChange(EpubPackage package)
    {
      Package = package;
    }

    public EpubPackage Package { get; }
  }
}
