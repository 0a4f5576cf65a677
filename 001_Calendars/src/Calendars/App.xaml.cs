/*
 * Starts a Windows Phone app: the constructor hooks unhandled exceptions, enables the frame rate
 * counter under a debugger, loads the XAML and builds the root frame. The frame becomes the
 * RootVisual only after its first navigation completes.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Calendars
{
	public partial class App : Application
	{
		public PhoneApplicationFrame RootFrame { get; private set; }

		public App()
		{
			UnhandledException += Application_UnhandledException;

			if (Debugger.IsAttached)
			{
				Application.Current.Host.Settings.EnableFrameRateCounter = true;
			}

			this.InitializeComponent();

			InitializePhoneApplication();
		}
		private void Application_Launching(object sender, LaunchingEventArgs e){}
		private void Application_Activated(object sender, ActivatedEventArgs e){}
		private void Application_Deactivated(object sender, DeactivatedEventArgs e){}
		private void Application_Closing(object sender, ClosingEventArgs e){}

		private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
		{
			if (Debugger.IsAttached)
			{
				Debugger.Break();
			}
		}
		private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
		{
			if (Debugger.IsAttached)
			{
				Debugger.Break();
			}
		}

		/// <summary>
		/// Guards InitializePhoneApplication so that a repeat call cannot replace RootFrame and
		/// attach its handlers twice.
		/// </summary>
		private bool phoneApplicationInitialized = false;
		private void InitializePhoneApplication()
		{
			if (phoneApplicationInitialized)
				return;

			RootFrame = new PhoneApplicationFrame();
			RootFrame.Navigated += CompleteInitializePhoneApplication;

			RootFrame.NavigationFailed += RootFrame_NavigationFailed;

			phoneApplicationInitialized = true;
		}

		private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
		{
			// Runs on the first completed navigation, so the frame is shown only once it holds a
			// page.
			if (RootVisual != RootFrame)
				RootVisual = RootFrame;

			// The handler removes itself, so later navigations skip this setup.
			RootFrame.Navigated -= CompleteInitializePhoneApplication;
		}

	}
}
