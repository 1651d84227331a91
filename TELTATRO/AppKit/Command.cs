using System.Windows.Forms;

namespace TELTATRO.AppKit
{
  /// <summary>
  /// A user command, run through CommandRouter so that the editor may handle it first.
  /// </summary>
  public abstract class Command
  {
    public virtual string Text
    {
      get { return GetType().Name; }
    }

    public abstract void Execute(CommandContext cc);

    public void AddTo(Editor editor, ToolStrip strip)
    {
      ToolStripButton button = new ToolStripButton(Text) { Tag = this };
      button.Click += (s, e) => CommandRouter.TryInvoke(editor, button, this);
      strip.Items.Add(button);
    }

    public static void AddSeparatorTo(ToolStrip strip)
    {
      strip.Items.Add(new ToolStripSeparator());
    }
  }

  public class CommandContext
  {
    public Editor Editor { get; set; }

    public object Source { get; set; }

    public Command Command { get; set; }
  }
}
