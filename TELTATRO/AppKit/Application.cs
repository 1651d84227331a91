/*
 * Starts the application in a fixed order. StartUpShared publishes the instance as Shared, shows
 * an optional splash, calls the InitShared hook and refuses to start when the build has expired or
 * the licence check fails. It then registers file types and opens the welcome page once per
 * WelcomeUrlVersion recorded in the registry. RunEditor runs the main form only after a successful
 * start: it sets the title and icon, appends a Help menu built from the configured URLs, and
 * enters the message loop. MakeForm and MakeLabel build small fixed windows such as About.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using TELTATRO.CheckForUpdatesKit;
using TELTATRO.CoreKit;
using TELTATRO.LicensingKit;

namespace TELTATRO.AppKit
{
  /// <summary>
  /// The application: its start (splash, expiry, file types, licence, welcome page) and its main window.
  /// </summary>
  public class Application
  {
    /// <summary>
    /// Set only by a successful StartUpShared; RunEditor reads it to decide whether to show the
    /// editor.
    /// </summary>
    bool mStarted;

    public static Application Shared { get; private set; }

    public virtual string Title { get { return System.Windows.Forms.Application.ProductName; } }
    /// <summary>
    /// The key under HKCU\Software where the shown welcome version is stored; by default it is the
    /// product name.
    /// </summary>
    public virtual string RegistryRoot { get { return Title; } }
    public virtual ReleaseStatus ReleaseStatus { get { return ReleaseStatus.Release; } }
    public virtual string SplashImageFile { get { return null; } }
    public virtual string AboutImageFile { get { return null; } }

    public bool RunSplash { get; set; }
    /// <summary>After this day the application does not start; DateTime.MinValue: never.</summary>
    public DateTime ExpiresOn { get; set; }
    public Icon Icon { get; set; }
    public IUrl WizardIcon { get; set; }
    public IUrl WelcomeUrl { get; set; }
    public int WelcomeUrlVersion { get; set; }
    public IUrl GettingStartedGuideUrl { get; set; }
    public List<IUrl> HelpGuides { get; } = new List<IUrl>();
    public IUrl UserForumsUrl { get; set; }
    public IUrl DebugReportUrl { get; set; }
    public IUrl StartPageUrl { get; set; }
    public IUrl DownloadTrialUrl { get; set; }
    public LicenseController LicenseController { get; set; }
    public CheckForUpdatesController CheckForUpdatesController { get; set; }

    /// <summary>The short name for the derived applications of other namespaces.</summary>
    protected static class ApplicationResources
    {
      public static class Shared
      {
        /// <summary>
        /// global:: is needed because this nested ApplicationResources hides the namespace of the
        /// same name within Application and its subclasses; the getter returns the one shared
        /// manager.
        /// </summary>
        public static global::TELTATRO.AppKit.ApplicationResources.ExternalImageManager ExternalImageManager
        {
          get { return global::TELTATRO.AppKit.ApplicationResources.Shared.ExternalImageManager; }
        }
      }
    }

    protected virtual void InitShared()
    {
    }

    protected virtual void RegisterFileExtensions()
    {
    }

    /// <summary>
    /// Readies the application; false when it may not start (expired, or the licence refused), and
    /// RunEditor then shows nothing.
    /// </summary>
    public bool StartUpShared()
    {
      // Set before any hook runs, so InitShared and later start-up steps can already reach
      // Application.Shared.
      Shared = this;
      Form splash = null;
      if (RunSplash)
      {
        Image image = new Bitmap(Image.FromFile(new Url(SplashImageFile).ToFileSystemPath()));
        splash = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, ShowInTaskbar = false, ClientSize = image.Size, BackgroundImage = image };
        splash.Show();
      }
      InitShared();
      if (splash != null)
      {
        // Pumps messages for one more second after InitShared, so the splash paints and stays up
        // for init time plus about a second.
        for (DateTime until = DateTime.Now.AddSeconds(1); DateTime.Now < until; Thread.Sleep(10))
          System.Windows.Forms.Application.DoEvents();
        splash.Close();
      }
      // DateTime.MinValue turns the check off; the splash is already closed when the expiry
      // message appears.
      if (ExpiresOn != DateTime.MinValue && DateTime.Now > ExpiresOn)
      {
        UA.Format("This version of {0} expired on {1:D}.", Title, ExpiresOn);
        UA.ReportException();
        return false;
      }
      RegisterFileExtensions();
      // File types are registered before this check, so they stay registered even when the licence
      // refuses the start.
      if (LicenseController != null && !LicenseController.CheckAtStart())
        return false;
      // Equals compares the stored registry value with the int; a missing or different value opens
      // the page and stores the new number. For example, a stored 3 and a WelcomeUrlVersion of 4
      // open the page once and store 4.
      if (WelcomeUrl != null)
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\" + RegistryRoot))
          if (!Equals(key.GetValue("WelcomeUrlVersion"), WelcomeUrlVersion))
          {
            Desktop.Open(WelcomeUrl.ToFileSystemPath());
            key.SetValue("WelcomeUrlVersion", WelcomeUrlVersion);
          }
      return mStarted = true;
    }

    /// <summary>Runs the editor as the main window, with the Help menu; nothing when the start was refused.</summary>
    public void RunEditor(Form editor)
    {
      // A refused start disposes the form it was given, so the caller must not use it afterwards.
      if (!mStarted)
      {
        editor.Dispose();
        return;
      }
      editor.Text = Title;
      editor.Icon = Icon;
      // A form without a main menu gets a new strip here, so the Help menu always has a place.
      if (editor.MainMenuStrip == null)
      {
        editor.MainMenuStrip = new MenuStrip();
        editor.Controls.Add(editor.MainMenuStrip);
      }
      var help = new ToolStripMenuItem("&Help");
      // Guides come first, then the fixed links; AddOpenItem skips any link whose URL is null. The
      // separator is added only if at least one link was added, and About always comes last.
      foreach (IUrl guide in HelpGuides)
        AddOpenItem(help, guide.Title, guide);
      AddOpenItem(help, "Getting Started", GettingStartedGuideUrl);
      AddOpenItem(help, "Start Page", StartPageUrl);
      AddOpenItem(help, "User Forums", UserForumsUrl);
      AddOpenItem(help, "Report a Problem", DebugReportUrl);
      AddOpenItem(help, "Download Trial", DownloadTrialUrl);
      if (help.DropDownItems.Count > 0)
        help.DropDownItems.Add(new ToolStripSeparator());
      if (LicenseController != null)
        help.DropDownItems.Add("Licence", null, (s, e) => LicenseController.RunWizard());
      help.DropDownItems.Add("About", null, (s, e) => ShowAbout());
      editor.MainMenuStrip.Items.Add(help);
      // Blocks until the editor window closes.
      System.Windows.Forms.Application.Run(editor);
    }

    static void AddOpenItem(ToolStripMenuItem menu, string text, IUrl url)
    {
      if (url != null)
        menu.DropDownItems.Add(text, null, (s, e) => Desktop.Open(url.ToUrl().IsWebAddress ? url.ToString() : url.ToFileSystemPath()));
    }

    void ShowAbout()
    {
      var image = new PictureBox { Image = Image.FromFile(new Url(AboutImageFile).ToFileSystemPath()), SizeMode = PictureBoxSizeMode.AutoSize };
      string version = "Version " + GetType().Assembly.GetName().Version;
      var rows = new List<Control> { image, MakeLabel(Title), MakeLabel(version) };
      // An application that sets no release date shows no release line.
      if (GlobalVariables.ApplicationReleaseDate != DateTime.MinValue)
        rows.Add(MakeLabel("Released " + GlobalVariables.ApplicationReleaseDate.ToLongDateString()));
      using (Form about = MakeForm("About " + Title, rows.ToArray(), new Button { Text = "OK", DialogResult = DialogResult.OK }))
        about.ShowDialog();
    }

    internal static Label MakeLabel(string text)
    {
      // A maximum width of 460 with height 0 wraps long text at 460 pixels and lets the label grow
      // to any height.
      return new Label { Text = text, AutoSize = true, MaximumSize = new Size(460, 0), Margin = new Padding(3, 3, 3, 9) };
    }

    /// <summary>A small fixed window: the rows top-down, the buttons in a row beneath them.</summary>
    internal static Form MakeForm(string title, Control[] rows, params Button[] buttons)
    {
      var form = new Form { Text = title, FormBorderStyle = FormBorderStyle.FixedSingle, MaximizeBox = false, MinimizeBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterScreen, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = new Padding(9) };
      var stack = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Location = new Point(9, 9) };
      var bar = new FlowLayoutPanel { AutoSize = true };
      stack.Controls.AddRange(rows);
      bar.Controls.AddRange(buttons);
      stack.Controls.Add(bar);
      form.Controls.Add(stack);
      // At least one button is required, because the last one becomes the accept button; with no
      // buttons the index would be -1.
      form.AcceptButton = buttons[buttons.Length - 1];
      return form;
    }
  }
}
