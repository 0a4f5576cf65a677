// Stand-in for the Windows Phone 7.1 runtime (Microsoft.Phone): pages, the frame and its navigation,
// the application service (lifetime events, State), the application bar, the system tray and the tasks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows.Navigation
{
    public enum NavigationMode { New, Back, Forward, Refresh, Reset }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; internal set; }
    }

    public class NavigatingCancelEventArgs : CancelEventArgs
    {
        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode)
        {
            Uri = uri;
            NavigationMode = mode;
        }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public class NavigationFailedEventArgs : EventArgs
    {
        public NavigationFailedEventArgs(Uri uri, Exception exception)
        {
            Uri = uri;
            Exception = exception;
        }
        public Uri Uri { get; private set; }
        public Exception Exception { get; private set; }
        public bool Handled { get; set; }
    }

    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
    public delegate void NavigationFailedEventHandler(object sender, NavigationFailedEventArgs e);

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }
        public IDictionary<string, string> QueryString { get; private set; }
    }

    public sealed class NavigationService
    {
        private readonly Microsoft.Phone.Controls.PhoneApplicationFrame _frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            _frame = frame;
        }

        public bool CanGoBack => _frame.CanGoBack;

        public bool Navigate(Uri source) => _frame.Navigate(source);

        public void GoBack()
        {
            _frame.GoBack();
        }
    }
}

namespace Microsoft.Phone.Controls
{
    public enum SupportedPageOrientation { Portrait = 1, Landscape = 2, PortraitOrLandscape = 3 }
    public enum PageOrientation { None = 0, Portrait = 1, Landscape = 2 }

    public class PhoneApplicationPage : Page
    {
        internal Uri Source;

        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }
        public IApplicationBar ApplicationBar { get; set; }

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void BackKeyPress(CancelEventArgs e)
        {
            OnBackKeyPress(e);
        }
    }

    // The frame of the app: it registers itself with the phone host, which navigates it to /MainPage.xaml.
    public class PhoneApplicationFrame : ContentControl
    {
        private readonly Stack<PhoneApplicationPage> _backStack = new Stack<PhoneApplicationPage>();
        private readonly NavigationService _service;

        public PhoneApplicationFrame()
        {
            _service = new NavigationService(this);
            PhoneHost.Current.Frame = this;
        }

        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public bool CanGoBack => _backStack.Count > 0;

        // Finds the page by its XAML path in the app, constructs it, and shows it with the query string.
        public bool Navigate(Uri source)
        {
            // Navigation runs to the end before this returns, and the result says whether the page
            // was shown, unlike the phone, where Navigate returns once navigation starts and the
            // page arrives later.
            string[] parts = source.OriginalString.Split(new[] { '?' }, 2);
            PhoneApplicationPage page;
            try
            {
                var assembly = Application.Current.GetType().Assembly;
                using (Stream stream = assembly.GetManifestResourceStream(parts[0].TrimStart('/')))
                {
                    if (stream == null)
                        throw new InvalidOperationException("No XAML resource " + parts[0]);
                    string cls = (string)XDocument.Load(stream).Root.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"));
                    page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(cls));
                }
            }
            catch (Exception ex)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(source, ex));
                PhoneHost.Current.Print("Navigation failed: " + source + ": " + ex.Message);
                return false;
            }
            var query = new Dictionary<string, string>();
            if (parts.Length > 1)
            {
                foreach (var pair in parts[1].Split('&').Select(p => p.Split(new[] { '=' }, 2)))
                    query[Uri.UnescapeDataString(pair[0])] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1]) : "";
            }
            page.Source = source;
            page.NavigationContext = new NavigationContext(query);
            return Show(page, NavigationMode.New);
        }

        public void GoBack()
        {
            Show(_backStack.Peek(), NavigationMode.Back);
        }

        private bool Show(PhoneApplicationPage page, NavigationMode mode)
        {
            var old = Content as PhoneApplicationPage;
            if (old != null)
            {
                var leaving = new NavigatingCancelEventArgs(page.Source, mode);
                old.NavigatingFrom(leaving);
                if (leaving.Cancel)
                    return false;
                old.NavigatedFrom(new NavigationEventArgs(page, page.Source) { NavigationMode = mode });
            }
            if (mode == NavigationMode.Back)
                _backStack.Pop();
            else if (old != null)
                _backStack.Push(old);
            page.NavigationService = _service;
            // A fixed portrait size, whatever Orientation or SupportedOrientations say, unlike the
            // phone, where a landscape page is laid out at 800 by 480.
            page.RenderSize = new Size(480, 800);
            Content = page;
            var e = new NavigationEventArgs(page, page.Source) { NavigationMode = mode };
            Navigated?.Invoke(this, e);
            page.NavigatedTo(e);
            page.RaiseLoaded();
            return true;
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public class LaunchingEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }

    /// <summary>
    /// Has no IsApplicationInstancePreserved, which the 7.1 class carries to tell a resumed
    /// instance from one restored after tombstoning.
    /// </summary>
    public class ActivatedEventArgs : EventArgs { }

    // Declared in App.xaml; the phone host raises its events.
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
            // State is a plain in-memory dictionary here, while on the phone its contents are
            // serialized when the app is deactivated and restored on activation.
            State = new Dictionary<string, object>();
        }

        public static PhoneApplicationService Current { get; private set; }
        public IDictionary<string, object> State { get; private set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        public event EventHandler<ClosingEventArgs> Closing;
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;

        internal void RaiseLaunching() => Launching?.Invoke(this, new LaunchingEventArgs());
        internal void RaiseClosing() => Closing?.Invoke(this, new ClosingEventArgs());
        internal void RaiseActivated() => Activated?.Invoke(this, new ActivatedEventArgs());
        internal void RaiseDeactivated() => Deactivated?.Invoke(this, new DeactivatedEventArgs());
    }

    public static class SystemTray
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.RegisterAttached("IsVisible", typeof(bool), typeof(SystemTray), null);

        public static bool GetIsVisible(DependencyObject element) { return (bool)element.GetValue(IsVisibleProperty); }
        public static void SetIsVisible(DependencyObject element, bool value) { element.SetValue(IsVisibleProperty, value); }
    }

    public interface IApplicationBar
    {
        bool IsVisible { get; set; }
        IList Buttons { get; }
        IList MenuItems { get; }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar : IApplicationBar
    {
        public ApplicationBar()
        {
            IsVisible = true;
            // There is no limit on Buttons here, unlike the phone, which allows at most four icon
            // buttons.
            Buttons = new List<object>();
            MenuItems = new List<object>();
        }
        public bool IsVisible { get; set; }
        public IList Buttons { get; private set; }
        public IList MenuItems { get; private set; }
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
            IsEnabled = true;
        }
        public string Text { get; set; }
        public bool IsEnabled { get; set; }
        public event EventHandler Click;

        internal void OnClick()
        {
            if (IsEnabled && Click != null)
                Click(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public Uri IconUri { get; set; }
    }
}

namespace Microsoft.Phone.Tasks
{
    // The phone would start a call; the host prints it and keeps it as the last task.
    public sealed class PhoneCallTask
    {
        public string PhoneNumber { get; set; }
        public string DisplayName { get; set; }

        public void Show()
        {
            PhoneHost.Current.ShowTask(this, "Phone call: " + DisplayName + " " + PhoneNumber);
        }
    }

    public sealed class EmailComposeTask
    {
        public string To { get; set; }
        public string Body { get; set; }

        public void Show()
        {
            PhoneHost.Current.ShowTask(this, "E-mail to " + To + ": " + Body);
        }
    }
}
