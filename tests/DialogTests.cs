/*
 * Checks three dialog-layer helpers: validation that keeps a dialog open, tree selection by tag,
 * and appending filters to a file dialog.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TELTATRO.AppKit;
using Xunit;

public class DialogTests
{
  class NameDialog : Dialog
  {
    public TextBox Box = new TextBox();

    public NameDialog()
    {
      Button ok = new Button { Text = "OK" };
      Panel panel = new Panel();
      panel.Controls.Add(ok);
      Controls.Add(Box);
      Controls.Add(panel);
      AcceptButton = ok;
    }

    /// <summary>
    /// Cancelling here keeps the dialog open after OK; a bad name is reported in a message box.
    /// </summary>
    protected override void OnValidateInput(CancelEventArgs e) { e.Cancel = !ValidateFileName(Box, "Name", false); }

    protected override void OnAcceptInput(EventArgs e) { StringResult = GetControlString(Box); }
  }

  [Fact]
  public void OkRefusesBadFileNameAndKeepsDialogOpen()
  {
    using (NameDialog d = new NameDialog())
    {
      d.Box.Text = "a:b";
      int refusals = 0;
      // The first handler clicks OK on the dialog; "a:b" is refused in a message box, which the
      // second handler answers before entering a valid padded name and clicking OK again.
      Modal.Answer(f => f.BeginInvoke(new Action(() => Modal.Click("OK")(f))), box =>
      {
        refusals++;
        Modal.Click("OK")(box);
        d.BeginInvoke(new Action(() => { d.Box.Text = " ch1.htm "; Modal.Click("OK")(d); }));
      });
      Assert.Equal(DialogResult.OK, d.Run(null));
      Assert.Equal(1, refusals);
      // The accepted text comes back trimmed.
      Assert.Equal("ch1.htm", d.StringResult);
    }
  }

  [Fact]
  public void SelectNodeWithTagFindsNestedNode()
  {
    CustomTreeView tree = new CustomTreeView();
    object tag = new object();
    tree.Nodes.Add("a").Nodes.Add(new TreeNode("b") { Tag = tag });
    tree.SelectNodeWithTag(tag);
    Assert.Equal("b", tree.SelectedNode.Text);
    Assert.True(tree.Nodes[0].IsExpanded);
    tree.SelectNodeWithTag(new object());
    Assert.Null(tree.SelectedNode);
  }

  [Fact]
  public void AddFilterExtensionListAppends()
  {
    SaveFileDialog dlg = new SaveFileDialog { Filter = "All (*.*)|*.*" };
    Dialog.AddFilterExtensionList(dlg, "Chapter", "htm;html");
    // Each extension gets a *. prefix in both halves of the appended pair.
    Assert.Equal("All (*.*)|*.*|Chapter (*.htm;*.html)|*.htm;*.html", dlg.Filter);
  }
}
