using System.Drawing;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
  /// <summary>
  /// A table with read-only text columns; the designer properties are kept as set.
  /// </summary>
  public class CustomDataGridView : DataGridView
  {
    public bool AutoPatchHeaderCellsWithNonBreakingSpaces { get; set; }
    public bool AutoSelectOnRightClick { get; set; }
    public Color BorderColor { get; set; }
    public bool DisplayRowIndeces { get; set; }
    public bool HandleClipboardCommands { get; set; }
    public string ListValueColumn { get; set; }
    public bool RemoveRowsOnDelete { get; set; }
    public bool RemoveSelectedRowsOnDelete { get; set; }
    public StringFormat RowIndexFormat { get; set; }
    public int RowIndexFormatRightMargin { get; set; }
    public bool SupportsFind { get; set; }
    public bool SupportsReplace { get; set; }
    public bool SyncXml { get; set; }
    public string SyncXmlChild { get; set; }
    public bool SyncXmlFromChildValues { get; set; }
    public string SyncXmlRoot { get; set; }
    public bool WithinInit { get; set; }

    /// <summary>A read-only text column sized to its cells; not sortable, so rows keep their order.</summary>
    public void AddStandardTextColumn(string name, string header)
    {
      Columns.Add(new DataGridViewTextBoxColumn { Name = name, HeaderText = header, ReadOnly = true,
        SortMode = DataGridViewColumnSortMode.NotSortable, AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells });
    }

    /// <summary>An empty last column filling the rest of the width.</summary>
    public void AddFillerColumn()
    {
      Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "", ReadOnly = true,
        SortMode = DataGridViewColumnSortMode.NotSortable, AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill });
    }

    /// <summary>
    /// Mono sizes an AllCells column as rows are added, before their cells are filled: a changed
    /// cell sizes its column again, so the column shows every cell's text in full.
    /// </summary>
    protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
    {
      base.OnCellValueChanged(e);
      if (e.ColumnIndex >= 0 && Columns[e.ColumnIndex].AutoSizeMode == DataGridViewAutoSizeColumnMode.AllCells)
        AutoResizeColumn(e.ColumnIndex, DataGridViewAutoSizeColumnMode.AllCells);
    }

    protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
    {
      if (AutoSelectOnRightClick && e.Button == MouseButtons.Right && e.RowIndex >= 0 && !Rows[e.RowIndex].Selected)
      {
        ClearSelection();
        Rows[e.RowIndex].Selected = true;
      }
      base.OnCellMouseDown(e);
    }
  }
}
