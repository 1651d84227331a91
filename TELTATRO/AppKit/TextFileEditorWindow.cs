using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
  /// <summary>
  /// A plain text editor on one file or archive entry; Save writes the text back through FileSystem.
  /// Opened from a read-only editor, it only shows the text.
  /// </summary>
  public class TextFileEditorWindow : Form
  {
    readonly IUrl mUrl;
    readonly TextBox mText = new TextBox { Multiline = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9) };
    readonly bool mCrLf;

    public TextFileEditorWindow(IUrl url, bool readOnly)
    {
      mUrl = url;
      Text = url.Name;
      ClientSize = new Size(640, 480);
      string text;
      using (StreamReader reader = new StreamReader(FileSystem.Shared.OpenFile(url)))
        text = reader.ReadToEnd();
      // The box needs CR LF; the file keeps its own line ends.
      mCrLf = text.Contains("\r\n");
      mText.Text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
      ToolStrip strip = new ToolStrip { Dock = DockStyle.Top };
      strip.Items.Add(S.Get("Save"), null, (s, e) => Save()).Enabled = !readOnly;
      mText.ReadOnly = readOnly;
      Controls.Add(mText);
      Controls.Add(strip);
    }

    void Save()
    {
      string text = mCrLf ? mText.Text : mText.Text.Replace("\r\n", "\n");
      using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(text)))
        FileSystem.Shared.WriteToDisk(stream, mUrl);
    }
  }
}
