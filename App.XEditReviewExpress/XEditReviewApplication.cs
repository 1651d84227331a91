/*
 * Starts the X-Edit Review application: Main sets the branding, runs shared startup on a new
 * instance, then gives an XML MDI editor to the shared application to run. The subclass supplies
 * its about and splash images, registry root, release status, title and file-extension
 * registration through overrides.
 */
using System;

namespace App.XEditReviewExpress
{
	#region XEditReviewApplication
	public class XEditReviewApplication : TELTATRO.AppKit.Application
	{
		/// <summary>
		/// Main runs in a single-threaded apartment, which COM-based UI components such as Windows
		/// Forms require.
		/// </summary>
		[STAThread]
		static void Main()
		{
			TELTATRO.CoreKit.Branding.Name = TELTATRO.CoreKit.Brand.XEditReview;
			new XEditReviewApplication().StartUpShared();
			TELTATRO.AppKit.Application.Shared.RunEditor(new TELTATRO.XmlEditorKit.XmlMdiEditor());
		}

		public XEditReviewApplication()
		{
			RunSplash = true;
			if (ReleaseStatus != TELTATRO.CoreKit.ReleaseStatus.Shipping)
				ExpiresOn = TELTATRO.CoreKit.Value.GetDateTimeValue("March 31, 2010", DateTime.MinValue);
		}

		// Overrides 

		public override string AboutImageFile { get { return "resources:Images/XEditReviewAbout.bmp"; } }
		public override string RegistryRoot { get { return "X-Edit Review"; } }
		public override TELTATRO.CoreKit.ReleaseStatus ReleaseStatus { get { return TELTATRO.CoreKit.ReleaseStatus.Shipping; } }
		public override string SplashImageFile { get { return "resources:Images/XEditReviewSplash.bmp"; } }
		public override string Title
		{
			get
			{
				if (ReleaseStatus == TELTATRO.CoreKit.ReleaseStatus.Shipping)
					return "TorbeTra X-Edit Review V2";
				else if (TELTATRO.CoreKit.GlobalVariables.DisableDebugUI)
					return "TorbeTra X-Edit Review V2";
				return "TorbeTra X-Edit Review V2 (Early Experience)";
			}
		}

		/// <summary>
		/// The base application calls this protected override, which hands registration of the
		/// review file extensions to the install kit.
		/// </summary>
		protected override void RegisterFileExtensions()
		{
			TELTATRO.InstallXEditReviewKit.XEditReviewFileExtensions.Install();
		}
	}
	#endregion
}
