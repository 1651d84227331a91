/*
 * Registers .xml files for this user under the review program id.
 */
namespace TELTATRO.InstallXEditReviewKit
{
  public static class XEditReviewFileExtensions
  {
    public static void Install()
    {
      InstallXEditKit.XEditFileExtensions.Install("TorbeTra.XEditReview.xml");
    }
  }
}
