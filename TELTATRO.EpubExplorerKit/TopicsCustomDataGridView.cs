using System.Drawing;
using System.Windows.Forms;

using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;
using TELTATRO.EpubKit;

namespace TELTATRO.EpubExplorerKit
{
	/// <summary>
	/// Custom DataGridView for help topics table of contents
	/// </summary>
	public class TopicsCustomDataGridView : CustomDataGridView
	{
		#region variables

		/// <summary>
		/// Holds EpubExplorer editor that owns this control.
		/// </summary>
		public EpubExplorer Editor
		{
			get;
			set;
		}

		/// <summary>
		/// This is the 'logical address' of the selected TOC, i.e. it is relative to the Package. It is used to communicate  
		/// with the other parts of the help topics editor.
		/// </summary>
		public IUrl SelectedRelativeUrl
		{
			get
			{
				if (SelectedRows.Count == 0)
				{
					return null;
				}

				// Reads the Url stored in the Path cell's Tag, not the displayed text, so rows
				// without a Url Tag yield null.
				return SelectedRows[0].Cells["Path"].Tag as Url;
			}
			set
			{
				// The old selection is always cleared, so assigning null leaves nothing selected.
				ClearSelection ();

				if (value == null)
				{
					return;
				}

				foreach (DataGridViewRow row in Rows)
				{
					// Rows are matched on the Path display string without regard to case, and only
					// the first match is selected.
					if (Value.EqualNoCaseStringValue (row.Cells["Path"].Value, value))
					{
						row.Selected = true;

						break;
					}
				}
			}
		}
		#endregion

		public void InitTable ()
		{
			AllowUserToDeleteRows = false;
			AllowUserToResizeColumns = false;
			AllowUserToAddRows = false;
			AllowUserToResizeRows = false;
			MultiSelect = false;
			RowHeadersVisible = false;
			BackgroundColor = Color.White;
			GridColor = BackgroundColor;
			SelectionMode = DataGridViewSelectionMode.FullRowSelect;

			Columns.Clear ();

			AddStandardTextColumn ("Name", S.Get (1, "Name"));
			AddStandardTextColumn ("MediaType", S.Get (2, "MediaType"));
			AddStandardTextColumn ("Path", S.Get (3, "Path"));
			AddFillerColumn ();
		}

		// Populate data grid from help project.
		public void LoadTopics (EpubExplorer e)
		{
			// The columns are rebuilt before the rows are filled, because the cells below are
			// looked up by column name.
			InitTable ();

			Editor = e;

			Rows.Clear ();

			if (e != null)
			{
				foreach (System.Xml.XmlNode node in Editor.Package.Manifest.ManifestNode)
				{
					if (node.Name != "item")
					{
						continue;
					}

					string id = XmlNodeWrapper.GetAttributeString (node, "id", null);
					string href = XmlNodeWrapper.GetAttributeString (node, "href", null);
					string mediaType = XmlNodeWrapper.GetAttributeString (node, "media-type", null);

					Url url = new Url (href);

					// Only XHTML content documents get rows; the Url above is built for every item
					// whether it is kept or not.
					if (mediaType != "application/xhtml+xml")
					{
						continue;
					}

					DataGridViewRow row = Rows[Rows.Add ()];

					// The row keeps its manifest XML node so callers can reach the item's
					// attributes.
					row.Tag = node;

					row.Cells["Name"].Value = url.NameWithoutExtension;
					row.Cells["MediaType"].Value = mediaType;
					row.Cells["Path"].Value = url.ToString ();
					row.Cells["Path"].Tag = url;
				}
			}
		}
	}
}
