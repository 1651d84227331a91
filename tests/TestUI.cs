using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Answers modal windows from a test: each action runs on the next modal window that shows.
/// </summary>
public static class Modal
{
  public static void Answer(params Action<Form>[] actions)
  {
    var queue = new Queue<Action<Form>>(actions);
    var seen = new HashSet<Form>(Application.OpenForms.Cast<Form>());
    var timer = new Timer { Interval = 50 };
    timer.Tick += (s, e) =>
    {
      Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible && !seen.Contains(f));
      if (form == null)
        return;
      seen.Add(form);
      Action<Form> action = queue.Dequeue();
      if (queue.Count == 0)
        timer.Dispose();
      action(form);
    };
    timer.Start();
  }

  /// <summary>Clicks the button whose text is given.</summary>
  public static Action<Form> Click(string text)
  {
    return form => Find<Button>(form).First(b => b.Text.Replace("&", "") == text).PerformClick();
  }

  public static IEnumerable<T> Find<T>(Control parent) where T : Control
  {
    foreach (Control c in parent.Controls)
    {
      if (c is T)
        yield return (T)c;
      foreach (T inner in Find<T>(c))
        yield return inner;
    }
  }
}
