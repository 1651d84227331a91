// Stand-in: the X-Edit XML editor is a whole product of its own; this is only its empty MDI main window.
using System.Windows.Forms;

namespace TELTATRO.XmlEditorKit
{
  public class XmlMdiEditor : Form
  {
    public XmlMdiEditor()
    {
      IsMdiContainer = true;
      Width = 800;
      Height = 600;
    }
  }
}
