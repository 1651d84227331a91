/*
 * Shows a PropertiesDialog filling the editor and reads and writes values on the package's
 * metadata node. A subclass adds its pages in LoadPropertyPages, which OnOpened runs before
 * InitPages. Each write is one undoable Operation, and the end of every operation, done or undone,
 * is passed on to every page.
 */
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;

namespace TELTATRO.AppKit
{
  /// <summary>
  /// An editor showing its document as tabbed property pages; properties address the package's
  /// metadata node by path.
  /// </summary>
  public class PropertiesEditor : Editor
  {
    public PropertiesEditor()
    {
      PropertiesDialog = new PropertiesDialog();
    }

    public PropertiesDialog PropertiesDialog { get; private set; }

    /// <summary>The name of the page shown first.</summary>
    public string StartupPage { get; set; }

    public override void Init()
    {
      base.Init();
      Controls.Add(PropertiesDialog);
      // The front-most control is docked last, so the dialog's Fill takes whatever space other
      // docked controls leave.
      PropertiesDialog.BringToFront();
    }

    protected virtual void LoadPropertyPages()
    {
    }

    protected override void OnOpened()
    {
      base.OnOpened();
      // Pages must exist first, because InitPages only initialises the tabs already added.
      LoadPropertyPages();
      PropertiesDialog.InitPages(this, ReadOnly, StartupPage);
    }

    protected override void ReloadView()
    {
      PropertiesDialog.SelectedPage?.ActivatePage();
    }

    protected override void OnAfterOperation(Operation op, bool undone)
    {
      foreach (Dialog page in PropertiesDialog.Pages)
      {
        if (undone)
          page.OnAfterUndoOperation(op);
        else
          page.OnAfterDoOperation(op);
      }
    }

    public virtual object TryGetProperty(PropertyPath path, object defValue)
    {
      // A stored null also gives defValue.
      return new XmlNodeWrapper(FileArchive.PropertiesNode).GetValue(path) ?? defValue;
    }

    public virtual void SetProperty(PropertyPath path, object value)
    {
      // Each call is its own undo step holding a single PropertyChange; the result of the run is
      // not used.
      Operation op = StartOperation(S.Get("Change Property"));
      PropertyBag bag = new PropertyBag();
      bag[path] = value;
      op.AddChange(new PropertyChange(new XmlNodeWrapper(FileArchive.PropertiesNode), bag));
      op.TryRunWithUI();
    }

    public virtual object GetDefaultValue(PropertyPath path, object defValue)
    {
      return defValue;
    }
  }
}
