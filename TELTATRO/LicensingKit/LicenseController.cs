using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.LicensingKit
{
  /// <summary>
  /// The licence of a product: a key that verifies against the vendor's public key, or else a trial
  /// of TrialLength days from the first run of TrialVersion. Records sit under
  /// HKCU\Software\&lt;product name&gt;\License.
  /// </summary>
  public class LicenseController
  {
    readonly string mProductName;

    public LicenseController() : this(AppKit.Application.Shared.RegistryRoot)
    {
    }

    public LicenseController(string productName)
    {
      mProductName = productName;
    }

    public int ListenPort { get; set; }
    public IUrl PublicKey { get; set; }
    public IUrl RegistrationPublicKey { get; set; }
    public string ECommercePage { get; set; }
    public IUrl WizardIcon { get; set; }
    public string RegisterBenefits { get; set; }
    public string TrialLimitations { get; set; }
    public int TrialLength { get; set; }
    public string KeyVersion { get; set; }
    public int TrialVersion { get; set; }

    RegistryKey OpenKey()
    {
      return Registry.CurrentUser.CreateSubKey(@"Software\" + mProductName + @"\License");
    }

    /// <summary>Days left of the trial (0 or less: it has ended); the first call for a TrialVersion records its start.</summary>
    public int DaysLeft
    {
      get
      {
        using (RegistryKey key = OpenKey())
        {
          string name = "Trial" + TrialVersion;
          if (key.GetValue(name) == null)
            key.SetValue(name, DateTime.Today.ToString("yyyy-MM-dd"));
          DateTime start = DateTime.ParseExact((string)key.GetValue(name), "yyyy-MM-dd", CultureInfo.InvariantCulture);
          return TrialLength - (DateTime.Today - start).Days;
        }
      }
    }

    /// <summary>The check at start: a stored key that verifies, or else the wizard.</summary>
    public bool CheckAtStart()
    {
      using (RegistryKey key = OpenKey())
        return Verify(key.GetValue("Key") as string) || RunWizard();
    }

    /// <summary>
    /// A key is "data:signature", the signature (base64) made with the vendor's private key over the
    /// product name, KeyVersion and data. Without the public key file no key verifies.
    /// </summary>
    bool Verify(string key)
    {
      string file = PublicKey.ToFileSystemPath();
      int i = (key ?? "").LastIndexOf(':');
      if (i < 0 || !File.Exists(file))
        return false;
      try
      {
        using (var rsa = new RSACryptoServiceProvider())
        {
          rsa.FromXmlString(File.ReadAllText(file));
          byte[] data = Encoding.UTF8.GetBytes(mProductName + "/" + KeyVersion + "/" + key.Substring(0, i));
          return rsa.VerifyData(data, "SHA256", Convert.FromBase64String(key.Substring(i + 1)));
        }
      }
      catch (Exception e) when (e is FormatException || e is CryptographicException)
      {
        return false;
      }
    }

    /// <summary>
    /// The licence wizard: days left, the trial's limitations, the benefits of registering, Buy,
    /// Enter Key and Continue; past the trial only Buy, Enter Key and Exit. True: go on.
    /// </summary>
    public bool RunWizard()
    {
      int days = DaysLeft;
      string title = AppKit.Application.Shared.Title;
      string state = days > 0 ? string.Format("You have {0} days left in your trial of {1}.", days, title)
        : string.Format("The trial of {0} has ended. Buy a licence or enter your key to go on.", title);
      var buy = new Button { Text = "Buy", AutoSize = true };
      var enterKey = new Button { Text = "Enter Key", AutoSize = true };
      var go = days > 0 ? new Button { Text = "Continue", DialogResult = DialogResult.OK } : new Button { Text = "Exit", DialogResult = DialogResult.Cancel };
      Control[] rows = { AppKit.Application.MakeLabel(state), AppKit.Application.MakeLabel(TrialLimitations), AppKit.Application.MakeLabel(RegisterBenefits) };
      using (Form wizard = AppKit.Application.MakeForm(title + " Licence", rows, buy, enterKey, go))
      {
        // The accept button has the focus, so Return presses it rather than Buy.
        wizard.ActiveControl = go;
        if (WizardIcon != null)
          wizard.Icon = new Icon(WizardIcon.ToFileSystemPath());
        buy.Click += (s, e) => Desktop.Open(ECommercePage);
        enterKey.Click += (s, e) =>
        {
          var box = new TextBox { Width = 360 };
          using (Form ask = AppKit.Application.MakeForm("Enter Key", new Control[] { AppKit.Application.MakeLabel("Licence key:"), box }, new Button { Text = "Cancel", DialogResult = DialogResult.Cancel }, new Button { Text = "OK", DialogResult = DialogResult.OK }))
          {
            if (ask.ShowDialog(wizard) != DialogResult.OK)
              return;
          }
          if (Verify(box.Text))
          {
            using (RegistryKey key = OpenKey())
              key.SetValue("Key", box.Text);
            wizard.DialogResult = DialogResult.OK;
            return;
          }
          UA.Format("The key is not valid for {0}.", title);
          UA.ReportException();
        };
        return wizard.ShowDialog() == DialogResult.OK;
      }
    }
  }
}
