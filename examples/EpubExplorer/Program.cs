using System;
using System.IO;
using TELTATRO.CoreKit;
using TELTATRO.EpubExplorerKit;

namespace EpubExplorerExample
{
    /// <summary>
    /// The host's part: opens the .epub named on the command line in an eBook Explorer.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            EpubExplorer editor = new EpubExplorer();
            editor.Open(new Url(Path.GetFullPath(args[0])));
            System.Windows.Forms.Application.Run(editor);
        }
    }
}
