/*
 * Configures and starts an XML editor application by subclassing the shared Application base
 * class. The property overrides supply image locations, the registry root and the window title.
 * InitShared fills in licensing, update checking, help guides and web links. Main sets the brand,
 * calls StartUpShared on a new instance, and only then runs an XmlMdiEditor through
 * Application.Shared.
 */
using TELTATRO.AppKit;
using TELTATRO.AppKit.ApplicationResources;
using TELTATRO.CheckForUpdatesKit;
using TELTATRO.CoreKit;
using TELTATRO.InstallXEditKit;
using TELTATRO.LicensingKit;
using TELTATRO.XmlEditorKit;
using System;
using System.Drawing;
using System.Text;

namespace App.XEdit
{
  /// <summary>
  /// The whole application setup is done through overrides and assignments to base-class members;
  /// this class keeps no state of its own.
  /// </summary>
  public class XEditApplication : Application
  {
    public XEditApplication()
    {
      RunSplash = true;
      if (ReleaseStatus != ReleaseStatus.Release)
      {
        ExpiresOn = Value.GetDateTimeValue("March 31, 2010", DateTime.MinValue);
      }
    }

    /// <summary>
    /// Image locations use the same "resources:" form as the Url values created in InitShared.
    /// </summary>
    public override string AboutImageFile
    {
      get { return "resources:Images/XEditAbout.bmp"; }
    }

    /// <summary>
    /// The update checker created in InitShared is given this same value.
    /// </summary>
    public override string RegistryRoot
    {
      get { return "X-Edit"; }
    }

    public override ReleaseStatus ReleaseStatus
    {
      get { return ReleaseStatus.Release; }
    }

    public override string SplashImageFile
    {
      get { return "resources:Images/XEditSplash.bmp"; }
    }

    public override string Title
    {
      get
      {
        if (ReleaseStatus == ReleaseStatus.Release || GlobalVariables.DisableDebugUI)
        {
          return "TorbeTra X-Edit V2";
        }
        return "TorbeTra X-Edit V2 (Early Experience)";
      }
    }

    /// <summary>
    /// File extension registration is handed to XEditFileExtensions.Install.
    /// </summary>
    protected override void RegisterFileExtensions()
    {
      XEditFileExtensions.Install();
    }

    /// <summary>
    /// Runs the entry thread as a single-threaded COM apartment, which Windows UI features such as
    /// the clipboard and drag and drop need.
    /// </summary>
    [STAThread]
    private static void Main()
    {
      // The brand is set before the application object is created and started.
      Branding.Name = Brand.X_Edit;
      new XEditApplication().StartUpShared();
      Application.Shared.RunEditor(new XmlMdiEditor());
    }

    protected override void InitShared()
    {
      // Base initialization runs first, and the assignments below then apply this application's
      // values over it.
      base.InitShared();
      GlobalVariables.ApplicationReleaseDate = Value.GetDateTimeValue("Jan 10, 2010", DateTime.MinValue);
      Icon = TELTATRO.AppKit.ApplicationResources.Shared.ExternalImageManager.LoadSystemSmallIcon(Url.ExecutablePath);
      WizardIcon = new Url("resources:Images/XEditWizard.ico");
      var publicKey = new Url("resources:License/License/Public.xml");
      var registrationPublicKey = new Url("resources:License/Registration/Public.xml");
      // A new license controller replaces any existing one. Its WizardIcon comes from the field
      // assigned just above, so that assignment must stay ahead of it.
      LicenseController = new LicenseController();
      LicenseController.ListenPort = 7341;
      LicenseController.PublicKey = publicKey;
      LicenseController.RegistrationPublicKey = registrationPublicKey;
      LicenseController.ECommercePage = "https://www.vendor.example/store/addskutocart.aspx?sku=PXEDNEN";
      LicenseController.WizardIcon = WizardIcon;
      var benefitsBuilder = new StringBuilder();
      benefitsBuilder.AppendLine("Until you register your copy of TorbeTra X-Edit, you will be unable to take advantage of the following:");
      benefitsBuilder.AppendLine("");
      benefitsBuilder.AppendLine("- Contacting TorbeTra’s technical support team for assistance");
      benefitsBuilder.AppendLine("- Receiving important notifications about product upgrades");
      benefitsBuilder.AppendLine("");
      // Each AppendLine ends its line, so the text closes with a blank line after the two bullet
      // points.
      LicenseController.RegisterBenefits = benefitsBuilder.ToString();
      var limitationsBuilder = new StringBuilder();
      limitationsBuilder.AppendLine("In trial mode, text in generated XPS and PDF output will be scrambled.");
      LicenseController.TrialLimitations = limitationsBuilder.ToString();
      if (ReleaseStatus != ReleaseStatus.Release)
      {
        LicenseController.TrialLength = 40;
      }
      else
      {
        LicenseController.TrialLength = 30;
      }
      LicenseController.KeyVersion = "2";
      LicenseController.TrialVersion = 8;
      CheckForUpdatesController = new CheckForUpdatesController(RegistryRoot);
      WelcomeUrl = new Url("applanguage:Misc\\XEditWelcome.htm");
      WelcomeUrlVersion = 1;
      GettingStartedGuideUrl = new Url("resources:Guides/XEditGettingStartedGuide.pdf");
      // The getting-started guide is used twice: once as GettingStartedGuideUrl and again as the
      // first entry in the help guide list.
      HelpGuides.Add(Url.CreateWithTitle("resources:Guides/XEditGettingStartedGuide.pdf", "Getting Started Guide"));
      HelpGuides.Add(Url.CreateWithTitle("resources:Guides/XEditShortcuts.pdf", "Shortcuts"));
      UserForumsUrl = new Url("http://forums.vendor.example/");
      DebugReportUrl = new Url("http://www.vendor.example/bugs/submit.aspx?p=X-Edit&v=2.0");
      StartPageUrl = new Url("http://register.vendor.example/StartPage/XEdit/RTM_2.0/XEdit.xml");
      DownloadTrialUrl = new Url("http://www.vendor.example/downloads/xedittrial.aspx");
    }
  }
}
