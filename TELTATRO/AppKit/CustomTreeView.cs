using System.Windows.Forms;

namespace TELTATRO.AppKit
{
  public class CustomTreeView : TreeView
  {
    /// <summary>
    /// Selects the node, at any depth, whose Tag is this object, with its parents expanded;
    /// nothing is selected when there is none.
    /// </summary>
    public void SelectNodeWithTag(object tag)
    {
      TreeNode node = tag == null ? null : FindNodeWithTag(Nodes, tag);
      for (TreeNode parent = node?.Parent; parent != null; parent = parent.Parent)
        parent.Expand();
      SelectedNode = node;
    }

    static TreeNode FindNodeWithTag(TreeNodeCollection nodes, object tag)
    {
      foreach (TreeNode node in nodes)
      {
        TreeNode found = ReferenceEquals(node.Tag, tag) ? node : FindNodeWithTag(node.Nodes, tag);
        if (found != null)
          return found;
      }
      return null;
    }
  }
}
