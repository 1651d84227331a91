using System;
using System.Windows.Forms;
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
  public static class CommandRouter
  {
    /// <summary>
    /// The editor of a control: the control itself, one of its parents, or, for a dialog, the
    /// editor its Caller leads to; null when none.
    /// </summary>
    public static Editor FindEditor(object control)
    {
      while (control != null && !(control is Editor))
      {
        Dialog dialog = control as Dialog;
        if (dialog != null && dialog.Caller != null)
          control = dialog.Caller;
        else
          control = (control as Control)?.Parent;
      }
      return (Editor)control;
    }

    /// <summary>
    /// The editor's OnCommand first, else the command runs; errors are reported. True when it ran.
    /// </summary>
    public static bool TryInvoke(Editor editor, object source, Command command)
    {
      CommandContext cc = new CommandContext { Editor = editor, Source = source, Command = command };
      try
      {
        if (editor == null || !editor.OnCommand(cc))
          command.Execute(cc);
        return true;
      }
      catch (Exception e)
      {
        UA.ReportException(e);
        return false;
      }
    }
  }
}
