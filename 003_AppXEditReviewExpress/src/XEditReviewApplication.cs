using System;

namespace App.XEditReviewExpress
{
	#region XEditReviewApplication
	public class XEditReviewApplication : B3.AppKit.Application
	{
		public XEditReviewApplication()
		{
			RunSplash = true;
			// ReleaseStatus is virtual, so a further subclass's override decides this check before
			// its own constructor runs. The expiry is set only for non-shipping builds; an
			// unparsable date falls back to DateTime.MinValue.
			if (ReleaseStatus != B3.CoreKit.ReleaseStatus.Shipping)
				ExpiresOn = B3.CoreKit.Value.GetDateTimeValue("March 31, 2010", DateTime.MinValue);
		}

		// Overrides 

		public override string AboutImageFile { get { return "resources:Images/XEditReviewAbout.bmp"; } }
		/// <summary>
		/// Settings live under this fixed root, so changing it points the tool at a different
		/// settings location.
		/// </summary>
		public override string RegistryRoot { get { return "X-Edit Review"; } }
		public override B3.CoreKit.ReleaseStatus ReleaseStatus { get { return B3.CoreKit.ReleaseStatus.Shipping; } }
		public override string SplashImageFile { get { return "resources:Images/XEditReviewSplash.bmp"; } }
		public override string Title
		{
			get
			{
				// The early-experience suffix appears only when the build is not shipping and the
				// debug UI is not disabled.
				if (ReleaseStatus == B3.CoreKit.ReleaseStatus.Shipping)
					return "TorbeTra X-Edit Review V2";
				else if (B3.CoreKit.GlobalVariables.DisableDebugUI == true)
					return "TorbeTra X-Edit Review V2";
				return "TorbeTra X-Edit Review V2 (Early Experience)";
			}
		}

		protected override void RegisterFileExtensions()
		{
			B3.InstallXEditReviewKit.XEditReviewFileExtensions.Install();
		}
	}
	#endregion
}
