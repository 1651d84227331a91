/*
 * Overwrites or creates a file or entry from another file as an undoable change, taking a snapshot
 * of the previous content first.
 */
using System.IO;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
  /// <summary>Writes a file's content into an entry; undo restores the old content or removes the entry.</summary>
  public class ReplaceFileChange : Change
  {
    readonly IUrl mEntryUrl;
    readonly IUrl mSourceFile;
    MemoryStream mOld;

    public ReplaceFileChange(IUrl entryUrl, IUrl sourceFile)
    {
      mEntryUrl = entryUrl;
      mSourceFile = sourceFile;
    }

    public override void Do()
    {
      // A null snapshot records that the entry did not exist, which Undo turns into a delete.
      mOld = FileSystem.Shared.DoesFileExist(mEntryUrl) ? FileSystem.Shared.MapFile(mEntryUrl) : null;
      using (Stream stream = FileSystem.Shared.OpenFile(mSourceFile))
        FileSystem.Shared.WriteToDisk(stream, mEntryUrl);
    }

    public override void Undo()
    {
      if (mOld == null)
      {
        FileSystem.DeleteFile(mEntryUrl);
        return;
      }
      // Rewound because WriteToDisk copies from the stream's current position.
      mOld.Position = 0;
      FileSystem.Shared.WriteToDisk(mOld, mEntryUrl);
    }
  }
}
