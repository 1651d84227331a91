/*
 * Dialog button captions, looked up through S on every read.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.AppKit
{
  public static class SharedStrings
  {
    public static string DialogOK => S.Get("OK");

    public static string DialogCancel => S.Get("Cancel");
  }
}
