using System.IO;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.EpubKit;
using TELTATRO.XmlKit;

namespace TELTATRO.EpubExplorerKit
{
	/// <summary>
	/// Undoable change that deletes a non-manifest chapter file and keeps its contents in memory
	/// for restoring.
	/// </summary>
	public class RemoveChapterEpubChange : EpubChange
	{
		/// <summary>
		/// File to remove.
		/// </summary>
		IUrl mFile;

		/// <summary>
		/// Stream saved for removed file, used by Undo.
		/// </summary>
		MemoryStream mSaved;

		/// <summary>
		/// Initializes a new instance of the RemoveChapterEpubChange class.
		/// </summary>
		/// <param name="package">EpubPackage to modify.</param>
		/// <param name="file">File to remove.</param>
		public RemoveChapterEpubChange (EpubPackage package, IUrl file)
			: base (package)
		{
			mFile = file;
		}

		/// <summary>
		/// Performs change operation on Package.
		/// </summary>
		public override void Do ()
		{
			IUrl urlOPS = Package.ToOPSFile (mFile);

			// The file contents are captured before deletion, because Undo needs them to restore
			// the file.
			mSaved = Package.MapFile (urlOPS);

			Package.DeleteNonManifestFile (urlOPS);
		}

		/// <summary>
		/// Performs undo operation on Package.
		/// </summary>
		public override void Undo ()
		{
			IUrl urlOPS = Package.ToOPSFile (mFile);

			// Undo relies on Do having run first, since mSaved is only set there.
			Package.AddNonManifestFile (urlOPS, mSaved);
		}
	}
}
