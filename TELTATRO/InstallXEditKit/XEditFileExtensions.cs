/*
 * Points .xml files at a program id and gives that id an open command running this executable on
 * the file, writing both under HKCU\Software\Classes.
 */
using System;
using Microsoft.Win32;
using TELTATRO.CoreKit;

namespace TELTATRO.InstallXEditKit
{
  public static class XEditFileExtensions
  {
    public static void Install()
    {
      Install("TorbeTra.XEdit.xml");
    }

    /// <summary>Registers the running application, for this user, as the one that opens .xml files.</summary>
    internal static void Install(string progId)
    {
      // The executable path and the file placeholder each sit in double quotes.
      string command = "\"" + Url.ExecutablePath.ToFileSystemPath() + "\" \"%1\"";
      // Outside Windows NT the command runs the executable through mono.
      if (Environment.OSVersion.Platform != PlatformID.Win32NT)
        command = "mono " + command;
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\.xml"))
        key.SetValue("", progId);
      using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Classes\" + progId + @"\shell\open\command"))
        key.SetValue("", command);
    }
  }
}
