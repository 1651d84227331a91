/*
 * Edits an ePub archive in a properties editor; a writable archive is first copied to a temporary
 * file and opened there, so edits go to that copy until it is saved. OpenCore records whether the
 * file is read-only, and OpenFilePackage picks read or read-write access from that, with
 * FileShare.None in both cases. SaveTo commits and closes the package, copies the temporary copy
 * over the file the user opened, and reopens the package. The two export methods copy files out of
 * the open archive to disk. Four property pages, Basic, Spine, Navigation and Resources, make up
 * the properties dialog.
 */
using System;
using System.Collections.Generic;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using System.IO;
using TELTATRO.FilePackageKit;
using TELTATRO.EpubKit;
using System.Windows.Forms;

namespace TELTATRO.EpubExplorerKit
{
    public partial class EpubExplorer : PropertiesEditor
    {
        /// <summary>
        /// Every property path reports null as its default here, whatever defValue the caller
        /// passes.
        /// </summary>
        public override object GetDefaultValue(PropertyPath path, object defValue)
        {
            return null;
        }

        public override void SetProperty(PropertyPath path, object value)
        {
                base.SetProperty(path, value);
        }

        public override object TryGetProperty(PropertyPath path, object defValue)
        {
                return base.TryGetProperty(path, defValue);
        }

        public override bool OnCommand(CommandContext cc)
        {
            return base.OnCommand(cc);
        }

        /// <summary>
        /// Exports several archive files into one chosen folder, each under its own file name;
        /// returns false only when the folder dialog is not confirmed with OK.
        /// </summary>
        public bool RunExportDialog(IEnumerable<IUrl> srcfiles)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                Dialog.RestoreNamedFileDialog(dlg, "ExportFolder");
                dlg.ShowNewFolderButton = true;
                dlg.Description = S.Get("Select a folder for the exported files:");
                DialogResult ret = dlg.ShowDialog(this);

                // The dialog state is stored under the same name it was restored from, whether or
                // not the user confirmed.
                Dialog.StoreNamedFileDialog(dlg, "ExportFolder");
                if (ret != DialogResult.OK)
                    return false;

                IUrl targetfolder = new Url(dlg.SelectedPath);
                // ask and overwrite carry one answer across files: once the user ticks the
                // all-conflicts box, ask becomes false and the last overwrite answer is reused
                // without prompting; answering No with the box ticked skips this file and every
                // later file that already exists.
                bool ask = true;
                bool overwrite = false;
                foreach (IUrl srcfile in srcfiles)
                {
                    IUrl newfile = targetfolder.AddFile(srcfile.Name);
                    // Source urls are book-relative, so each is mapped into the OPS folder and
                    // then addressed inside the open archive; the target keeps only the file name.
                    IUrl relfile = Package.ToOPSFile(srcfile);
                    IUrl zipfile = CurrentUrl.AddZipFile(relfile.ToString());

                    if (newfile.DoesFileExist())
                    {
                        if (ask)
                        {
                            using(CheckBoxYesNoDialog check = new CheckBoxYesNoDialog())
                            {
                                check.Caption = S.Get("Overwrite existing file?");
                                check.CheckBoxText = S.Get ("Do this for all conflicts.");
                                check.Message = string.Format (S.Get("The following target file already exists. Overwrite existing file?\n\n{0}"), newfile.ToFileSystemPath());
                                ret = check.Run (this);
                                overwrite = (ret == DialogResult.Yes);
                                ask = !check.CheckBoxChecked;
                            }
                        }

                        if (!overwrite)
                            continue;

                        // When an existing target cannot be moved to the recycle bin the loop ends
                        // and no further files are exported.
                        if (!UA.TryRecycleFile(newfile))
                            break;
                    }

                    // The archive entry is read as a stream and written to the target path; the
                    // using block closes the stream after each file.
                    using (Stream st = FileSystem.Shared.OpenFile (zipfile))
                    {
                         FileSystem.Shared.WriteToDisk(st, newfile);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Exports one archive file through a save dialog prefilled with its name; returns false on
        /// Cancel, and the dialog state is stored only when the dialog was not cancelled.
        /// </summary>
        public bool RunExportDialog(IUrl relfile)
        {
            IUrl file = Package.ToOPSFile(relfile);
            IUrl zipfile = CurrentUrl.AddZipFile(file);

            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.FileName = relfile.Name;
                Dialog.RestoreNamedFileDialog(dlg, "Export");
                DialogResult ret = dlg.ShowDialog(this);
                if (ret == DialogResult.Cancel)
                    return false;

                Dialog.StoreNamedFileDialog(dlg, "Export");
                Url url = new Url(dlg.FileName);

                using (Stream st = FileSystem.Shared.OpenFile(zipfile))
                {
                    FileSystem.Shared.WriteToDisk(st, url);
                }
            }
            return true;
        }

        public override bool SaveTo(IUrl url)
        {
            // Changes are committed before closing so the archive on disk is complete, and closing
            // releases the handle opened with FileShare.None before the file is copied.
            Package.CommitChanges();
            Package.CloseInternal();

            // When saving the working temporary copy, it replaces the file the user opened. The
            // package is reopened even when that fails, so the book stays open to be saved again.
            try
            {
                if (url.Equals (DeleteOnCloseUrl))
                {
                    FileSystem.DeleteFile (CurrentOriginalUrl);
                    FileSystem.CopyFile(url, CurrentOriginalUrl);
                }
            }
            finally
            {
                Package.ReopenInternal();
            }
            return true;
        }

        protected override void InitSaveFileDialog(SaveFileDialog dlg)
        {
            Dialog.AddFilterExtensionList(dlg, S.Get("eBook"), "epub");
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
        }

        /// <summary>
        /// Save-to offers both the eBook and the template format; FilterIndex is 1-based, so 1
        /// preselects the plain eBook filter.
        /// </summary>
        protected override void InitSaveToFileDialog(SaveFileDialog dlg)
        {
            Dialog.AddFilterExtensionList(dlg, S.Get("eBook"), "epub");
            Dialog.AddFilterExtensionList (dlg, S.Get ("eBook Template"), "epubt");
            dlg.FilterIndex = 1;
            dlg.RestoreDirectory = true;
        }

        /// <summary>
        /// Only an existing, writable archive is copied; anything else, including a read-only file,
        /// is opened in place. DeleteOnCloseUrl records the temporary copy, and SaveTo compares
        /// against it to know when to copy back over CurrentOriginalUrl.
        /// </summary>
        protected override IUrl CopyBeforeOpen(IUrl url)
        {
            if (url.IsFileArchive && url.DoesFileExist() && !FileSystem.IsReadOnly(url))
            {
                IUrl tempfile = Url.GenerateTemporary(url.Extension);
                // Any open archive is closed first, releasing its exclusive handle before the copy
                // is made.
                CloseFileArchive();
                FileSystem.CopyFile(url, tempfile);
                DeleteOnCloseUrl = tempfile;
                return tempfile;
            }
            return url;
        }

        protected override void LoadPropertyPages()
        {
            // StartupPage must match the name of a page added below; here it is the first one.
            StartupPage = "Basic";
            PropertiesDialog.AddPage(new BasicDialogPage(), "Basic");
            PropertiesDialog.AddPage(new SpineDialogPage(), "Spine");
            PropertiesDialog.AddPage(new NavigationDialogPage(), "Navigation");
            PropertiesDialog.AddPage(new ResourcesDialogPage(), "Resources");
        }

        public override void OnFileRenamedOutside(RenamedEventArgs e)
        {
            base.OnFileRenamedOutside(e);
        }

        public override void OnMainThreadFileSetEvent(FileSetEventArgs e)
        {
            base.OnMainThreadFileSetEvent(e);
        }

        protected override void OnOpened()
        {
            base.OnOpened();
        }

        /// <summary>
        /// A null or empty url opens nothing. ReadOnly is set before the archive is opened because
        /// OpenFilePackage chooses read or read-write access from it.
        /// </summary>
        protected override void OpenCore(IUrl url)
        {
            if (url == null || url.IsEmpty)
                return;

            ReadOnly = FileSystem.IsReadOnly(url);

            OpenFileArchive(url);
        }

        /// <summary>
        /// Both modes open with FileShare.None, so no other handle may open the file while the
        /// package holds it.
        /// </summary>
        protected override IFilePackage OpenFilePackage(IUrl url)
        {
            if(ReadOnly)
                return FileSystem.OpenPackage(url, FileAccess.Read, FileShare.None);
            return FileSystem.OpenPackage(url, FileAccess.ReadWrite, FileShare.None);
        }

        /// <summary>
        /// The cast throws InvalidCastException if FileArchive holds any other package type.
        /// </summary>
        public EpubPackage Package
        {
            get { return (EpubPackage)FileArchive; }
        }

        /// <summary>
        /// The registry key name is fixed and not localized, unlike TypeLabel.
        /// </summary>
        public override string RegistryRoot
        {
            get
            {
                return "eBook Explorer";
            }
        }

        public override string TypeLabel
        {
            get
            {
                return S.Get("eBook");
            }
        }
    }
}
