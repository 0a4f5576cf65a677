// Stand-in for the Windows Phone 7.1 runtime (Silverlight): the application, its theme resources, the
// dispatcher of the one UI thread, and MessageBox (answered on the phone shell).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace System.Windows
{
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }
        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }
    }

    public class Settings
    {
        /// <summary>
        /// Setting this has no effect in this stub, unlike the phone, where it shows the frame rate
        /// counters on screen.
        /// </summary>
        public bool EnableFrameRateCounter { get; set; }
    }

    public class SilverlightHost
    {
        public SilverlightHost()
        {
            Settings = new Settings();
        }
        public Settings Settings { get; private set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
            ApplicationLifetimeObjects = new List<object>();
            Resources = new ResourceDictionary();
            AddTheme(Resources);
        }

        public static Application Current { get; private set; }
        public SilverlightHost Host { get; private set; }
        public ResourceDictionary Resources { get; set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public UIElement RootVisual { get; set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        // The phone theme (dark theme, blue accent) that the XAML and code name.
        private static void AddTheme(ResourceDictionary r)
        {
            r["PhoneFontFamilyNormal"] = new FontFamily("Segoe WP");
            r["PhoneFontSizeNormal"] = 20.0;
            r["PhoneForegroundBrush"] = new SolidColorBrush(Colors.White);
            r["PhoneAccentBrush"] = new SolidColorBrush(Color.FromArgb(255, 27, 161, 226));
            r["PhoneChromeBrush"] = new SolidColorBrush(Color.FromArgb(255, 31, 31, 31));
            r["PhoneContrastBackgroundBrush"] = new SolidColorBrush(Colors.White);
            // These styles are empty, with no setters, unlike the phone theme's own text styles,
            // which set font family, size and foreground.
            foreach (var name in new[] { "PhoneTextNormalStyle", "PhoneTextTitle1Style", "PhoneTextLargeStyle", "PhoneTextSubtleStyle" })
                r[name] = new Style(typeof(TextBlock));
        }

        // Loads the XAML at "/Assembly;component/path.xaml" into the component.
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            Assembly assembly = Assembly.Load(parts[0]);
            using (Stream stream = assembly.GetManifestResourceStream(parts[1]))
            {
                if (stream == null)
                    throw new ArgumentException("No XAML at " + resourceLocator);
                new Markup.XamlLoader(component).Load(XDocument.Load(stream).Root);
            }
        }

        // An exception on the UI thread: UnhandledException, and unhandled, the end of the app.
        internal bool Handle(Exception ex)
        {
            var args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }
    }

    public class Deployment
    {
        private static readonly Deployment _current = new Deployment();

        public static Deployment Current => _current;

        public Dispatcher Dispatcher => Dispatcher.UI;
    }

    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2 }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText) => Show(messageBoxText, string.Empty, MessageBoxButton.OK);

        /// <summary>
        /// The answer comes from the phone host, not from a user tapping a dialog as on the phone.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button) => PhoneHost.Current.Ask(messageBoxText, caption, button);
    }
}

namespace System.Windows.Threading
{
    // The one UI thread's queue: work from any thread runs here, in order, as the phone host pumps it.
    public class Dispatcher
    {
        internal static readonly Dispatcher UI = new Dispatcher();

        private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();
        private readonly AutoResetEvent _signal = new AutoResetEvent(false);
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();
        internal Thread Thread;

        /// <summary>
        /// Returns nothing in this stub, unlike Silverlight, where BeginInvoke returns a
        /// DispatcherOperation.
        /// </summary>
        public void BeginInvoke(Action a)
        {
            _queue.Enqueue(a);
            _signal.Set();
        }

        public void BeginInvoke(Delegate d, params object[] args)
        {
            BeginInvoke(() => d.DynamicInvoke(args));
        }

        internal void Reset()
        {
            Action a;
            while (_queue.TryDequeue(out a)) { }
            Timers.Clear();
            Thread = Thread.CurrentThread;
        }

        // Runs queued work and due timers for ms milliseconds (0: what is due now).
        internal void Run(int ms)
        {
            DateTime end = DateTime.UtcNow.AddMilliseconds(ms);
            while (true)
            {
                Action a;
                while (_queue.TryDequeue(out a))
                    PhoneHost.Current.Invoke(a);
                DateTime now = DateTime.UtcNow;
                foreach (var t in Timers.ToArray())
                {
                    if (t.IsEnabled && t.Due <= now)
                    {
                        t.Due = now + t.Interval;
                        PhoneHost.Current.Invoke(t.Fire);
                    }
                }
                now = DateTime.UtcNow;
                if (now >= end && _queue.IsEmpty)
                    return;
                TimeSpan wait = end - now;
                foreach (var t in Timers)
                {
                    if (t.Due - now < wait)
                        wait = t.Due - now;
                }
                if (wait > TimeSpan.Zero)
                    _signal.WaitOne(wait);
            }
        }
    }

    public class DispatcherTimer
    {
        internal DateTime Due;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            IsEnabled = true;
            Due = DateTime.UtcNow + Interval;
            if (!Dispatcher.UI.Timers.Contains(this))
                Dispatcher.UI.Timers.Add(this);
        }

        public void Stop()
        {
            IsEnabled = false;
            Dispatcher.UI.Timers.Remove(this);
        }

        internal void Fire()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
