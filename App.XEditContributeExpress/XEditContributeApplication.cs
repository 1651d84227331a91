using System;
using System.Text;
using TELTATRO.CoreKit;
using TELTATRO.LicensingKit;
using TELTATRO.AppKit;
using TELTATRO.CheckForUpdatesKit;
using TELTATRO.XmlEditorKit;
using TELTATRO.InstallXEditKit;

namespace App.XEditContributeExpress
{
  public class XEditContributeApplication : Application
  {
    [STAThread]
    static void Main ()
    {
      // Branding.Name is assigned before the application object is created, so the constructor and
      // everything after it see this brand.
      Branding.Name = Brand.XEditContribute;

      XEditContributeApplication application = new XEditContributeApplication ();

      application.StartUpShared ();

      // The shared start-up runs before the editor, which is an MDI XML editor.
      Shared.RunEditor (new XmlMdiEditor ());
    }

    /// <summary>
    /// Turns on the splash screen and gives pre-release builds an expiry date; with ReleaseStatus
    /// as overridden below, no expiry is set.
    /// </summary>
    public XEditContributeApplication () : base ()
    {
      RunSplash = true;

      if (ReleaseStatus != ReleaseStatus.Release)
        ExpiresOn = Value.GetDateTimeValue ("March 31, 2010");
    }

    public override ReleaseStatus ReleaseStatus
    {
      // Fixed at Release, which picks the release branches in the constructor, Title and
      // InitShared.
      get { return ReleaseStatus.Release; }
    }

    public override string Title
    {
      get { 
        // The longer pre-release title is used only when the build is not Release and the debug UI
        // is still enabled; both must hold.
        if ((ReleaseStatus != ReleaseStatus.Release) && (!GlobalVariables.DisableDebugUI))
          return "TorbeTra X-Edit Contribute V2 (Early Experience)";

        return "TorbeTra X-Edit Contribute V2";
      }
    }

    public override string RegistryRoot
    {
      get { return "X-Edit Contribute"; }
    }

    public override string SplashImageFile
    {
      get { return "resources:Images/XEditContributeSplash.bmp";  }
    }

    public override string AboutImageFile
    {
      get { return "resources:Images/XEditContributeAbout.bmp"; }
    }

    protected override void InitShared ()
    {
      // Base setup runs first; the controllers, URLs and guides below are assigned after it.
      base.InitShared ();

      // The update checker shares RegistryRoot with the rest of the application.
      CheckForUpdatesController = new CheckForUpdatesController (RegistryRoot);

      GlobalVariables.ApplicationReleaseDate = Value.GetDateTimeValue ("Jan 10, 2010");

      Url keyPublicUrl = new Url ("resources:License/License/Public.xml");
      Url registrationKeyPublicUrl = new Url ("resources:License/Registration/Public.xml");

      LicenseController = new LicenseController ("X-Edit");
      LicenseController.ListenPort = 7341;
      LicenseController.PublicKey = keyPublicUrl;
      LicenseController.RegistrationPublicKey = registrationKeyPublicUrl;
      LicenseController.ECommercePage = "https://www.vendor.example/store/addskutocart.aspx?sku=PXEDNEN";

      Url wizardIcon = new Url ("resources:Images/XEditContributeWizard.ico");

      // The same icon is stored on the application and handed to the license controller, so both
      // wizards show it.
      WizardIcon = wizardIcon;
      LicenseController.WizardIcon = WizardIcon;

      StringBuilder registerBenefits = new StringBuilder ();

      // The blank AppendLine calls add empty lines, so the benefits text ends with a blank line.
      registerBenefits.AppendLine ("Until you register your copy of TorbeTra X-Edit Contribute, you will be unable to take advantage of the following:");
      registerBenefits.AppendLine ("");
      registerBenefits.AppendLine ("- Contacting TorbeTra’s technical support team for assistance");
      registerBenefits.AppendLine ("- Receiving important notifications about product upgrades");
      registerBenefits.AppendLine ("");
      LicenseController.RegisterBenefits = registerBenefits.ToString ();

      StringBuilder trialLimitations = new StringBuilder ();

      trialLimitations.AppendLine ("In trial mode, text in generated XPS and PDF output will be scrambled.");

      LicenseController.TrialLimitations = trialLimitations.ToString ();

      // Trial length is 40 for pre-release builds and 30 otherwise; here ReleaseStatus returns
      // Release, so 30.
      if (ReleaseStatus != ReleaseStatus.Release)
        LicenseController.TrialLength = 40;
      else
        LicenseController.TrialLength = 30;

      LicenseController.KeyVersion = "2";
      LicenseController.TrialVersion = 8;

      WelcomeUrl = new Url ("applanguage:Misc\\XEditContributeWelcome.htm");

      GettingStartedGuideUrl = new Url ("resources:Guides/XEditContributeGettingStartedGuide.pdf");

      // Two guides are added; the first points to the same file as GettingStartedGuideUrl.
      HelpGuides.Add (Url.CreateWithTitle ("resources:Guides/XEditContributeGettingStartedGuide.pdf", "Getting Started Guide"));
      HelpGuides.Add (Url.CreateWithTitle ("resources:Guides/XEditContributeShortcuts.pdf", "Shortcuts"));

      UserForumsUrl = new Url ("http://forums.vendor.example/");

      DebugReportUrl = new Url("http://www.vendor.example/bugs/submit.aspx?p=X-Edit Contribute&v=2.0");

      StartPageUrl = new Url ("http://register.vendor.example/StartPage/XEditContribute/RTM_2.0/TorbeTraXEditContribute.xml");

      DownloadTrialUrl = new Url ("http://www.vendor.example/downloads/xedittrial.aspx");

      // Takes the small icon of the running executable instead of a separate image resource.
      Icon = ApplicationResources.Shared.ExternalImageManager.LoadSystemSmallIcon (Url.ExecutablePath);
    }

    protected override void RegisterFileExtensions ()
    {
      // Registering file extensions is left entirely to XEditFileExtensions.Install.
      XEditFileExtensions.Install ();
    }

  }

}
