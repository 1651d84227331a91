using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

// The tests share one message loop, one HOME and one opener log.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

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
      // Run outside the timer's tick, so the action may itself show a modal window.
      form.BeginInvoke(action, form);
    };
    timer.Start();
  }

  /// <summary>Clicks the button whose text is given.</summary>
  public static Action<Form> Click(string text)
  {
    return form => Find<Button>(form).First(b => b.Text.Replace("&", "") == text).PerformClick();
  }

  /// <summary>Answers a file or folder dialog: types the path (when given) and confirms.</summary>
  public static Action<Form> Choose(string path)
  {
    return form =>
    {
      if (path != null)
        Find<ComboBox>(form).First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
      Find<Button>(form).First(b => b.Text == "Save" || b.Text == "Open" || b.Text == "OK").PerformClick();
    };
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

/// <summary>
/// Keeps the tests' registry (Mono: $HOME/.mono/registry) and desktop opener apart from the machine's.
/// </summary>
public static class TestHome
{
  static readonly string mFolder = Init();

  static string Init()
  {
    string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "teltatro-tests-" + System.IO.Path.GetRandomFileName());
    System.IO.Directory.CreateDirectory(folder);
    Environment.SetEnvironmentVariable("HOME", folder);
    // A recording xdg-open first on PATH: every path or address handed to the opener is a line of Opened.
    string opener = System.IO.Path.Combine(folder, "xdg-open");
    System.IO.File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" >> \"" + folder + "/opened.txt\"\n");
    System.Diagnostics.Process.Start("chmod", "+x \"" + opener + "\"").WaitForExit();
    Environment.SetEnvironmentVariable("PATH", folder + ":" + Environment.GetEnvironmentVariable("PATH"));
    return folder;
  }

  public static string Folder
  {
    get { return mFolder; }
  }

  /// <summary>The lines handed to the opener so far (waits briefly for the last one).</summary>
  public static string[] Opened(int atLeast)
  {
    string log = System.IO.Path.Combine(mFolder, "opened.txt");
    for (int i = 0; i < 100 && (!System.IO.File.Exists(log) || System.IO.File.ReadAllLines(log).Length < atLeast); i++)
      System.Threading.Thread.Sleep(50);
    return System.IO.File.Exists(log) ? System.IO.File.ReadAllLines(log) : new string[0];
  }
}
