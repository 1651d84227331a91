/*
 * Sets up the eBook editor: its help topic id, and a toolbar holding the standard items, then a
 * separator, then a FileSendToEpubCommand.
 */
using TELTATRO.AppKit;

namespace TELTATRO.EpubExplorerKit
{
    public partial class EpubExplorer : PropertiesEditor
    {
        public EpubExplorer()
        {
            HelpSystemCSHID = "eBook_Editor";
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        public override void Init()
        {
            base.Init();
        }

        protected override void BuildStandardToolStripItems(System.Windows.Forms.ToolStrip strip)
        {
            base.BuildStandardToolStripItems(strip);
            // The separator sets the eBook-specific command apart from the inherited toolbar items
            // before it.
            Command.AddSeparatorTo (strip);
            new FileSendToEpubCommand ().AddTo (this, strip);
        }
    }
}
