using System;
using System.IO;
using System.Windows.Forms;

namespace TELTATRO.CoreKit
{
  /// <summary>
  /// User alerts: Format holds the message that the next call shows or asks.
  /// </summary>
  public static class UA
  {
    static string mMessage = "";

    public static string Caption
    {
      get { return Application.ProductName; }
    }

    public static void Format(string text, params object[] args)
    {
      mMessage = (args == null || args.Length == 0) ? text : string.Format(text, args);
    }

    static string TakeMessage()
    {
      string message = mMessage;
      mMessage = "";
      return message;
    }

    public static void ReportException()
    {
      MessageBox.Show(TakeMessage(), Caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    public static void ReportException(Exception e)
    {
      Format("{0}", e.Message);
      ReportException();
    }

    public static bool ConfirmYesNo()
    {
      return MessageBox.Show(TakeMessage(), Caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
    }

    public static bool ConfirmOKCancel()
    {
      return MessageBox.Show(TakeMessage(), Caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK;
    }

    public static DialogResult ConfirmYesNoCancel()
    {
      return MessageBox.Show(TakeMessage(), Caption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
    }

    /// <summary>
    /// Removes a file that is about to be replaced; false (after telling why) when it cannot go.
    /// </summary>
    public static bool TryRecycleFile(IUrl url)
    {
      try
      {
        FileSystem.DeleteFile(url);
        return true;
      }
      catch (Exception e)
      {
        ReportException(e);
        return false;
      }
    }
  }
}
