/*
 * Runs the real start-up of the three application classes while a polling timer records each
 * window that appears and answers the modal ones. Watch does the recording, Start wraps
 * StartUpShared in it, and RunMain then runs a bare MDI main window through the shared application
 * and closes it once shown. Tests check the splash, licence wizard, captions, icon, help-menu
 * targets, registry values and what reached the desktop opener. The constructor clears the
 * per-user registry roots, so every test starts with no stored licence, trial, welcome or
 * file-association state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using App.XEdit;
using App.XEditContributeExpress;
using App.XEditReviewExpress;
using Microsoft.Win32;
using TELTATRO.CoreKit;
using TELTATRO.LicensingKit;
using TELTATRO.XmlEditorKit;
using Xunit;
using Application = System.Windows.Forms.Application;

public class ApplicationTests
{
  const string Licence = "TorbeTra X-Edit V2 Licence";

  /// <summary>
  /// TestHome.Folder must be set before any start-up runs; the false argument lets DeleteSubKeyTree
  /// skip roots that are absent instead of throwing.
  /// </summary>
  public ApplicationTests()
  {
    Assert.NotNull(TestHome.Folder);
    foreach (string root in new[] { "X-Edit", "X-Edit Contribute", "Classes", "T" })
      Registry.CurrentUser.DeleteSubKeyTree(@"Software\" + root, false);
  }

  static RegistryKey Key(string path)
  {
    // CreateSubKey opens the key or creates it, so tests can both seed values and read back ones
    // start-up may not have written.
    return Registry.CurrentUser.CreateSubKey(@"Software\" + path);
  }

  /// <summary>
  /// Runs act while noting each window that shows (the splash as "splash" and its size); a modal
  /// one is handed to answer.
  /// </summary>
  static List<string> Watch(Action act, Action<Form> answer)
  {
    var seen = new List<Form>();
    var notes = new List<string>();
    // The timer ticks on the UI thread only while act pumps messages, through a modal dialog or a
    // message loop; disposing it at the end of the using block stops the polling.
    using (var timer = new Timer { Interval = 20 })
    {
      timer.Tick += (s, e) =>
      {
        // Only visible forms of this thread not yet seen are taken, so each window is noted once,
        // in the order ticks find it; ToList snapshots OpenForms before the loop.
        foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !f.InvokeRequired && !seen.Contains(f)).ToList())
        {
          seen.Add(f);
          // A borderless form counts as the splash and is noted by its background image size,
          // which tests compare with the bitmap file; other forms are noted by caption.
          notes.Add(f.FormBorderStyle == FormBorderStyle.None ? "splash " + f.BackgroundImage.Size : f.Text);
          // BeginInvoke defers the answer until this tick returns, so it runs inside the modal
          // dialog's own message loop.
          if (f.Modal)
            f.BeginInvoke(new Action(() => answer(f)));
        }
      };
      timer.Start();
      act();
    }
    return notes;
  }

  static bool Start(TELTATRO.AppKit.Application app, List<string> notes = null, Action<Form> answer = null)
  {
    bool started = false;
    // Unless another answer is given, each modal window gets Continue clicked.
    List<string> seen = Watch(() => started = app.StartUpShared(), answer ?? Modal.Click("Continue"));
    if (notes != null)
      notes.AddRange(seen);
    return started;
  }

  static Form RunMain(Action<Form> whileShown = null)
  {
    var editor = new XmlMdiEditor();
    // Closing is posted from Shown, so whileShown runs once the window is up; a window that is
    // never shown stays untouched, which tests see through IsDisposed.
    editor.Shown += (s, e) => editor.BeginInvoke(new Action(() =>
    {
      whileShown?.Invoke(editor);
      editor.Close();
    }));
    TELTATRO.AppKit.Application.Shared.RunEditor(editor);
    return editor;
  }

  static string Texts(Form f)
  {
    // Joins label and button texts in Modal.Find order, giving strings such as the wizard's button
    // row.
    return string.Join("|", Modal.Find<Control>(f).Where(c => c is Label || c is Button).Select(c => c.Text));
  }

  static string Resource(string name)
  {
    return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Images", name);
  }

  [Fact]
  public void XEditStartsWithSplashWizardAndMainWindow()
  {
    var notes = new List<string>();
    var app = new XEditApplication();
    bool splashAtWizard = true;
    Assert.True(Start(app, notes, f =>
    {
      // True only if a borderless form is still open when the wizard appears; the assertion below
      // requires the splash to be gone first.
      splashAtWizard = Application.OpenForms.Cast<Form>().Any(x => x.FormBorderStyle == FormBorderStyle.None);
      Modal.Click("Continue")(f);
    }));
    Assert.False(splashAtWizard);
    Assert.Equal(new[] { "splash " + Image.FromFile(Resource("XEditSplash.bmp")).Size, Licence }, notes);
    Form main = RunMain();
    Assert.Equal("TorbeTra X-Edit V2", main.Text);
    // Same reference, not merely an equal icon.
    Assert.Same(app.Icon, main.Icon);
    Assert.NotNull(main.Icon);
  }

  [Fact]
  public void ContributeKeepsItsTrialUnderXEdit()
  {
    var notes = new List<string>();
    Assert.True(Start(new XEditContributeApplication(), notes));
    Assert.Equal("TorbeTra X-Edit Contribute V2 Licence", notes[1]);
    Assert.Equal("TorbeTra X-Edit Contribute V2", RunMain().Text);
    // The trial start is stored as Trial8 under the X-Edit licence key, and nothing is written
    // under the product's own root.
    Assert.NotNull(Key(@"X-Edit\License").GetValue("Trial8"));
    Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\X-Edit Contribute\License"));
  }

  [Fact]
  public void ReviewStartsWithoutWizard()
  {
    var notes = new List<string>();
    // Review shows only its splash, so closing any modal is harmless here.
    Assert.True(Start(new XEditReviewApplication(), notes, f => f.Close()));
    Assert.Equal(new[] { "splash " + Image.FromFile(Resource("XEditReviewSplash.bmp")).Size }, notes);
    Assert.Equal("TorbeTra X-Edit Review V2", RunMain().Text);
  }

  [Fact]
  public void WizardWithoutKeyOffersTrialBuyAndRefusesKeys()
  {
    // A stored key the wizard does not accept: the wizard still opens, and typing the same key
    // again is turned down.
    Key(@"X-Edit\License").SetValue("Key", "X-Edit:AAAA");
    int before = TestHome.Opened(0).Length;
    string wizard = null;
    // On the wizard the answer records its texts and focused control, then clicks Buy, Enter Key
    // and Continue in order; the Enter Key dialog opens modally from there.
    var notes = Watch(() => Assert.True(new XEditApplication().StartUpShared()), f =>
    {
      if (f.Text == Licence)
      {
        wizard = Texts(f) + "|focus " + f.ActiveControl.Text;
        Modal.Click("Buy")(f);
        Modal.Click("Enter Key")(f);
        Modal.Click("Continue")(f);
      }
      else if (f.Text == "Enter Key")
      {
        Modal.Find<TextBox>(f).First().Text = "X-Edit:AAAA";
        Modal.Click("OK")(f);
      }
      else
        Modal.Click("OK")(f);
    });
    // Splash, wizard, Enter Key dialog, and the message the else branch dismisses with OK.
    Assert.Equal(4, notes.Count);
    Assert.Equal("Enter Key", notes[2]);
    Assert.Contains("You have 30 days left", wizard);
    Assert.Contains("XPS and PDF output will be scrambled", wizard);
    Assert.Contains("Until you register your copy", wizard);
    Assert.Contains("Buy|Enter Key|Continue|focus Continue", wizard);
    Assert.Contains("https://www.vendor.example/store/addskutocart.aspx?sku=PXEDNEN", TestHome.Opened(before + 2));
  }

  [Fact]
  public void EndedTrialStopsTheStart()
  {
    // Begun 31 days ago, the trial is past its 30 days, so the wizard offers Exit and
    // StartUpShared returns false.
    Key(@"X-Edit\License").SetValue("Trial8", DateTime.Today.AddDays(-31).ToString("yyyy-MM-dd"));
    string wizard = null;
    Watch(() => Assert.False(new XEditApplication().StartUpShared()), f => { wizard = Texts(f) + "|focus " + f.ActiveControl.Text; Modal.Click("Exit")(f); });
    Assert.Contains("The trial of TorbeTra X-Edit V2 has ended", wizard);
    Assert.EndsWith("Buy|Enter Key|Exit|focus Exit", wizard);
    bool shown = false;
    // After a refused start the main window is disposed without ever being shown, so whileShown
    // never runs.
    Assert.True(RunMain(f => shown = true).IsDisposed);
    Assert.False(shown);
  }

  [Fact]
  public void HelpMenuOpensGuidesAddressesWizardAndAbout()
  {
    // Stored beforehand so that no welcome page joins the seven openings counted below.
    Key("X-Edit").SetValue("WelcomeUrlVersion", 1);
    Assert.True(Start(new XEditApplication()));
    int before = TestHome.Opened(0).Length;
    string about = null;
    Size aboutImage = Size.Empty;
    // Clicks every item of the first menu: the licence wizard and About box open modally and are
    // answered below; the rest hand guides or web pages to the opener.
    var notes = Watch(() => RunMain(main =>
    {
      foreach (ToolStripItem item in ((ToolStripMenuItem)main.MainMenuStrip.Items[0]).DropDownItems)
        item.PerformClick();
    }), f =>
    {
      about = Texts(f);
      aboutImage = Modal.Find<PictureBox>(f).FirstOrDefault()?.Image.Size ?? Size.Empty;
      Modal.Click(f.Text == Licence ? "Continue" : "OK")(f);
    });
    Assert.Equal(new[] { "TorbeTra X-Edit V2", Licence, "About TorbeTra X-Edit V2" }, notes);
    string guides = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Guides") + "/";
    // Both sides are sorted, so only the set of openings matters, not their order; the
    // getting-started guide is opened twice.
    Assert.Equal(new[]
    {
      guides + "XEditGettingStartedGuide.pdf", guides + "XEditShortcuts.pdf", guides + "XEditGettingStartedGuide.pdf",
      "http://register.vendor.example/StartPage/XEdit/RTM_2.0/XEdit.xml", "http://forums.vendor.example/",
      "http://www.vendor.example/bugs/submit.aspx?p=X-Edit&v=2.0", "http://www.vendor.example/downloads/xedittrial.aspx",
    }.OrderBy(l => l), TestHome.Opened(before + 7).Skip(before).OrderBy(l => l));
    Assert.StartsWith("TorbeTra X-Edit V2|Version 2.0.0.0|Released ", about);
    Assert.Contains("2010", about);
    Assert.Equal(Image.FromFile(Resource("XEditAbout.bmp")).Size, aboutImage);
    // Review sets no release date: a new process starts without one.
    GlobalVariables.ApplicationReleaseDate = DateTime.MinValue;
    // With the release date cleared, Review's About box has no Released line.
    Assert.True(Start(new XEditReviewApplication(), null, f => f.Close()));
    Watch(() => RunMain(main => ((ToolStripMenuItem)main.MainMenuStrip.Items[0]).DropDownItems[0].PerformClick()), f => { about = Texts(f); Modal.Click("OK")(f); });
    Assert.Equal("TorbeTra X-Edit Review V2|Version 2.0.0.0|OK", about);
  }

  [Fact]
  public void WelcomePageOpensOncePerVersion()
  {
    string welcome = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language", "Misc", "XEditContributeWelcome.htm");
    Func<int> count = () => TestHome.Opened(0).Count(l => l == welcome);
    int before = count();
    Assert.True(Start(new XEditContributeApplication()));
    Assert.True(Start(new XEditContributeApplication()));
    // The pause lets any pending opening be recorded before counting; the second start must not
    // open the page again.
    System.Threading.Thread.Sleep(500);
    Assert.Equal(before + 1, count());
    // A stored version of 5 makes the next start open the page once more.
    Key("X-Edit Contribute").SetValue("WelcomeUrlVersion", 5);
    Assert.True(Start(new XEditContributeApplication()));
    System.Threading.Thread.Sleep(500);
    Assert.Equal(before + 2, count());
  }

  [Fact]
  public void StartRegistersTheApplicationForXml()
  {
    Assert.True(Start(new XEditReviewApplication()));
    // Start-up writes the per-user association: .xml names the product's ProgID, whose open
    // command runs this executable, quoted, with %1.
    Assert.Equal("TorbeTra.XEditReview.xml", Key(@"Classes\.xml").GetValue(""));
    Assert.Contains("\"" + Url.ExecutablePath.ToFileSystemPath() + "\" \"%1\"", (string)Key(@"Classes\TorbeTra.XEditReview.xml\shell\open\command").GetValue(""));
  }

  [Fact]
  public void ExpiredBuildStopsWithAMessage()
  {
    var notes = new List<string>();
    // A build expired yesterday fails after two windows, writes no association, and leaves the
    // main window disposed; one expiring tomorrow starts.
    Assert.False(Start(new XEditReviewApplication { ExpiresOn = DateTime.Today.AddDays(-1) }, notes, f => f.Close()));
    Assert.Equal(2, notes.Count);
    Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Classes\TorbeTra.XEditReview.xml"));
    Assert.True(RunMain().IsDisposed);
    Assert.True(Start(new XEditReviewApplication { ExpiresOn = DateTime.Today.AddDays(1) }));
  }

  [Fact]
  public void TrialCountsDaysFromTheFirstRunOfItsVersion()
  {
    // Root T keeps this controller's records apart from the product keys.
    var controller = new LicenseController("T") { TrialLength = 30, TrialVersion = 8 };
    Assert.Equal(30, controller.DaysLeft);
    // Started 29 days ago with a 30-day length: 30 − 29 leaves 1 day; at 30 days none remain.
    Key(@"T\License").SetValue("Trial8", DateTime.Today.AddDays(-29).ToString("yyyy-MM-dd"));
    Assert.Equal(1, controller.DaysLeft);
    Key(@"T\License").SetValue("Trial8", DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd"));
    Assert.Equal(0, controller.DaysLeft);
    // A different trial version ignores the Trial8 record, so the full 30 days come back.
    controller.TrialVersion = 9;
    Assert.Equal(30, controller.DaysLeft);
  }

  [Fact]
  public void ResourceUrlsResolveToShippedFiles()
  {
    // The resources: scheme resolves to the Resources folder beside the test binaries.
    Assert.Equal(Resource("XEditWizard.ico"), new Url("resources:Images\\XEditWizard.ico").ToFileSystemPath());
    var app = new XEditContributeApplication();
    Assert.True(Start(app));
    foreach (IUrl url in app.HelpGuides.Concat(new[] { app.WelcomeUrl, app.WizardIcon, app.GettingStartedGuideUrl, new Url(app.AboutImageFile) }))
      Assert.True(File.Exists(url.ToFileSystemPath()), url.ToString());
    Assert.False(File.Exists(app.LicenseController.PublicKey.ToFileSystemPath()));
  }
}
