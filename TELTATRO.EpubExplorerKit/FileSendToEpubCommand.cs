using System.IO;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.EpubExplorerKit
{
    /// <summary>
    /// Hands the book, as it stands, to the desktop's opener (the eBook reader) as an .epub file.
    /// </summary>
    public class FileSendToEpubCommand : Command
    {
        public override string Text
        {
            get { return S.Get("Send to eBook reader"); }
        }

        public override void Execute(CommandContext cc)
        {
            EpubExplorer editor = (EpubExplorer)cc.Editor;
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            IUrl target = new Url(folder).AddFile(editor.CurrentOriginalUrl.NameWithoutExtension + ".epub");

            // The package is written out and released so the archive is complete before the copy.
            if (!editor.ReadOnly)
                editor.Package.CommitChanges();
            editor.Package.CloseInternal();
            FileSystem.CopyFile(editor.CurrentUrl, target);
            editor.Package.ReopenInternal();
            Desktop.Open(target.ToFileSystemPath());
        }
    }
}
