/*
 * Deletes a file or archive entry as an undoable change, keeping its bytes in memory from Do so
 * that Undo can write them back.
 */
using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
  /// <summary>Removes an entry; undo writes its content back.</summary>
  public class RemoveFileChange : Change
  {
    readonly IUrl mEntryUrl;
    MemoryStream mOld;

    public RemoveFileChange(IUrl entryUrl)
    {
      mEntryUrl = entryUrl;
    }

    public override void Do()
    {
      mOld = FileSystem.Shared.MapFile(mEntryUrl);
      FileSystem.DeleteFile(mEntryUrl);
    }

    public override void Undo()
    {
      // WriteToDisk copies from the current position, so the snapshot is rewound first.
      mOld.Position = 0;
      FileSystem.Shared.WriteToDisk(mOld, mEntryUrl);
    }
  }
}
