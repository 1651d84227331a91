using System;
using System.Globalization;

namespace TELTATRO.CoreKit
{
  public static class Value
  {
    public static DateTime GetDateTimeValue(string text)
    {
      return GetDateTimeValue(text, DateTime.MinValue);
    }

    public static DateTime GetDateTimeValue(string text, DateTime defValue)
    {
      DateTime result;
      if (DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
        return result;
      return defValue;
    }

    /// <summary>
    /// Compares the text of two values without regard to case; two nulls are equal.
    /// </summary>
    public static bool EqualNoCaseStringValue(object a, object b)
    {
      if (a == null || b == null)
        return a == null && b == null;
      return string.Equals(a.ToString(), b.ToString(), StringComparison.OrdinalIgnoreCase);
    }
  }

  public enum ReleaseStatus
  {
    Release,
    Shipping,
  }

  public static class GlobalVariables
  {
    public static bool DisableDebugUI { get; set; }

    public static DateTime ApplicationReleaseDate { get; set; }
  }

  public enum Brand
  {
    X_Edit,
    XEditContribute,
    XEditReview,
  }

  public static class Branding
  {
    public static Brand Name { get; set; }
  }

  /// <summary>
  /// The English text of the user interface; the ids have no table.
  /// </summary>
  public static class S
  {
    public static string Get(string text)
    {
      return text;
    }

    public static string Get(int id, string text)
    {
      return text;
    }
  }
}
