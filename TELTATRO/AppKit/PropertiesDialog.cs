using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TELTATRO.AppKit
{
  /// <summary>
  /// The tabs of a PropertiesEditor: one Dialog page hosted in each; a page is activated when its
  /// tab is shown.
  /// </summary>
  public class PropertiesDialog : TabControl
  {
    bool mReady;

    public PropertiesDialog()
    {
      Dock = DockStyle.Fill;
    }

    public IEnumerable<Dialog> Pages
    {
      get { return TabPages.Cast<TabPage>().Select(tab => (Dialog)tab.Tag); }
    }

    public Dialog SelectedPage
    {
      get { return SelectedTab == null ? null : (Dialog)SelectedTab.Tag; }
    }

    public void AddPage(Dialog page, string name)
    {
      TabPage tab = new TabPage(page.Text) { Name = name, Tag = page };
      page.TopLevel = false;
      page.FormBorderStyle = FormBorderStyle.None;
      page.Dock = DockStyle.Fill;
      page.Visible = true;
      tab.Controls.Add(page);
      TabPages.Add(tab);
    }

    /// <summary>Initialises every page, then shows and activates the startup page.</summary>
    public void InitPages(object caller, bool readOnly, string startupPage)
    {
      foreach (TabPage tab in TabPages)
      {
        ((Dialog)tab.Tag).InitPage(caller, readOnly);
        tab.Text = ((Dialog)tab.Tag).Text;
      }
      mReady = true;
      TabPage start = startupPage == null ? null : TabPages[startupPage];
      if (start == null || start == SelectedTab)
        SelectedPage?.ActivatePage();
      else
        SelectedTab = start;
    }

    protected override void OnSelectedIndexChanged(EventArgs e)
    {
      base.OnSelectedIndexChanged(e);
      if (mReady)
        SelectedPage?.ActivatePage();
    }
  }
}
