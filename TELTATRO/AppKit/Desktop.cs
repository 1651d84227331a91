using System;
using System.Diagnostics;

namespace TELTATRO.AppKit
{
  /// <summary>
  /// Hands a file path or an address to the desktop's opener: xdg-open off Windows, shell execute
  /// on Windows.
  /// </summary>
  public static class Desktop
  {
    public static void Open(string pathOrAddress)
    {
      ProcessStartInfo info;
      if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        info = new ProcessStartInfo(pathOrAddress) { UseShellExecute = true };
      else
        info = new ProcessStartInfo("xdg-open", "\"" + pathOrAddress.Replace("\"", "\\\"") + "\"") { UseShellExecute = false };
      using (Process.Start(info))
      {
      }
    }
  }
}
