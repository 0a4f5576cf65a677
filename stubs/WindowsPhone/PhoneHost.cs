// Stand-in for the Windows Phone 7.1 device: the phone host and its shell. It starts an app, navigates it to
// /MainPage.xaml, and plays the user: tap, type, back, home, wait, quit. The shell reads those commands
// from standard input and prints the screen after each; the tests drive the same methods.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Phone.Controls;

namespace Microsoft.Phone.Shell
{
    public class PhoneHost
    {
        private readonly TextReader _input;
        private readonly TextWriter _output;

        private PhoneHost(TextReader input, TextWriter output)
        {
            _input = input;
            _output = output;
            Answers = new Queue<MessageBoxResult>();
            Messages = new List<string>();
        }

        public static PhoneHost Current { get; private set; }
        public Application App { get; private set; }
        public PhoneApplicationFrame Frame { get; internal set; }
        public bool IsClosed { get; private set; }
        // what a test answers to the next MessageBoxes (none left: OK), and the MessageBoxes shown
        public Queue<MessageBoxResult> Answers { get; private set; }
        public List<string> Messages { get; private set; }
        public object LastTask { get; private set; }

        public PhoneApplicationPage Page => Frame.Content as PhoneApplicationPage;

        // Starts the app on this thread, which becomes its UI thread: Launching, then /MainPage.xaml.
        public static PhoneHost Start(Func<Application> createApp, TextReader input = null, TextWriter output = null)
        {
            var host = new PhoneHost(input, output);
            Current = host;
            Dispatcher.UI.Reset();
            host.Run(() =>
            {
                host.App = createApp();
                if (PhoneApplicationService.Current != null)
                    PhoneApplicationService.Current.RaiseLaunching();
                // The first page is always /MainPage.xaml here; on a device it is the navigation
                // page named in the app's manifest.
                host.Frame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            });
            return host;
        }

        public static void RunShell(Func<Application> createApp)
        {
            var host = Start(createApp, Console.In, Console.Out);
            host.Print(host.Screen());
            string line;
            while (!host.IsClosed && (line = Console.ReadLine()) != null)
            {
                if (!host.Command(line.Trim()))
                    break;
                if (!host.IsClosed)
                    host.Print(host.Screen());
            }
            if (!host.IsClosed)
                host.Quit();
        }

        // One shell command; false when the user leaves the app.
        private bool Command(string line)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            int number;
            try
            {
                switch (words[0])
                {
                    case "":
                    case "show":
                        break;
                    case "tap":
                        int space = rest.LastIndexOf(' ');
                        if (space > 0 && int.TryParse(rest.Substring(space + 1), out number))
                            Tap(rest.Substring(0, space), number);
                        else
                            Tap(rest);
                        break;
                    case "type":
                        string[] nameText = rest.Split(new[] { ' ' }, 2);
                        Type(nameText[0], nameText.Length > 1 ? nameText[1] : "");
                        break;
                    case "back":
                        Back();
                        break;
                    case "home":
                        Home();
                        break;
                    case "wait":
                        Wait(int.TryParse(rest, out number) ? number : 1000);
                        break;
                    case "quit":
                        Quit();
                        return false;
                    default:
                        Print("commands: show, tap TEXT [N], type NAME TEXT, back, home, wait [MS], quit");
                        break;
                }
            }
            catch (ArgumentException ex)
            {
                Print(ex.Message);
            }
            return true;
        }

        public void Tap(string text, int n = 1)
        {
            var matches = Visible().Where(e => Shows(e, text)).ToList();
            var items = Page.ApplicationBar == null || !Page.ApplicationBar.IsVisible ? new List<ApplicationBarMenuItem>()
                : Page.ApplicationBar.Buttons.Cast<ApplicationBarMenuItem>().Concat(Page.ApplicationBar.MenuItems.Cast<ApplicationBarMenuItem>()).Where(i => i.Text == text).ToList();
            if (n <= matches.Count)
                Run(matches[n - 1].Tap);
            else if (n - matches.Count <= items.Count)
                Run(items[n - matches.Count - 1].OnClick);
            else
                throw new ArgumentException("Nothing to tap: " + text);
        }

        public void Type(string name, string text)
        {
            var element = Visible().FirstOrDefault(e => e is FrameworkElement && ((FrameworkElement)e).Name == name);
            if (element == null)
                throw new ArgumentException("Nothing named " + name);
            Run(() =>
            {
                if (!element.OnTyped(text))
                    Print(name + " did not take the text");
            });
        }

        // The hardware Back key: the page may cancel it; else back, or the app closes on its first page.
        public void Back()
        {
            Run(() =>
            {
                var e = new CancelEventArgs();
                Page.BackKeyPress(e);
                if (e.Cancel)
                    return;
                if (Frame.CanGoBack)
                    Frame.GoBack();
                else
                    Close();
            });
        }

        // The Start key, then back to the app, kept in memory.
        public void Home()
        {
            // Activated follows Deactivated at once and the same page objects are resumed. A
            // device may instead tombstone the app and build its pages anew on return.
            Run(() =>
            {
                Page.NavigatingFrom(new System.Windows.Navigation.NavigatingCancelEventArgs(new Uri("app://external/", UriKind.Absolute), System.Windows.Navigation.NavigationMode.New));
                Page.NavigatedFrom(new System.Windows.Navigation.NavigationEventArgs(null, new Uri("app://external/", UriKind.Absolute)));
                if (PhoneApplicationService.Current != null)
                    PhoneApplicationService.Current.RaiseDeactivated();
                if (PhoneApplicationService.Current != null)
                    PhoneApplicationService.Current.RaiseActivated();
                Page.NavigatedTo(new System.Windows.Navigation.NavigationEventArgs(Page, Page.Source) { NavigationMode = System.Windows.Navigation.NavigationMode.Back });
            });
        }

        public void Wait(int ms = 1000)
        {
            Dispatcher.UI.Run(ms);
        }

        public void Quit()
        {
            Run(Close);
        }

        private void Close()
        {
            if (PhoneApplicationService.Current != null)
                PhoneApplicationService.Current.RaiseClosing();
            IsClosed = true;
        }

        // The element of the current page with that name, shown or not.
        public T Find<T>(string name) where T : class
        {
            return All(Page, false).OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name) as T;
        }

        public string Screen()
        {
            var sb = new StringBuilder();
            sb.AppendLine("--- " + Page.Source.OriginalString);
            Write(sb, Page, 0);
            if (Page.ApplicationBar != null && Page.ApplicationBar.IsVisible)
            {
                foreach (ApplicationBarMenuItem item in Page.ApplicationBar.Buttons.Cast<object>().Concat(Page.ApplicationBar.MenuItems.Cast<object>()))
                    sb.AppendLine("[bar] " + item.Text);
            }
            return sb.ToString();
        }

        private static void Write(StringBuilder sb, UIElement e, int depth)
        {
            string text = e.ScreenText;
            if (text != null)
                sb.Append(' ', depth * 2).AppendLine(text.Replace("\n", " ").Replace("\r", ""));
            foreach (var child in e.GetVisualChildren().Where(c => c.Visibility == Visibility.Visible))
                Write(sb, child, text != null ? depth + 1 : depth);
        }

        private IEnumerable<UIElement> Visible() => All(Page, true);

        private static IEnumerable<UIElement> All(UIElement e, bool visibleOnly)
        {
            if (visibleOnly && e.Visibility != Visibility.Visible)
                yield break;
            yield return e;
            foreach (var child in e.GetVisualChildren())
                foreach (var d in All(child, visibleOnly))
                    yield return d;
        }

        private static bool Shows(UIElement e, string text)
        {
            var fe = e as FrameworkElement;
            var cc = e as ContentControl;
            return fe != null && fe.Name == text || e.ScreenText == text || cc != null && cc.ContentText == text;
        }

        // Runs a user's action on the UI thread, then the work it queued.
        private void Run(Action action)
        {
            Invoke(action);
            Dispatcher.UI.Run(0);
        }

        internal void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                while (ex is TargetInvocationException && ex.InnerException != null)
                    ex = ex.InnerException;
                if (App != null && App.Handle(ex))
                    return;
                // With no input reader, as in the tests, the exception is rethrown to the caller.
                // On a device an unhandled exception ends the app.
                if (_input == null)
                    ExceptionDispatchInfo.Capture(ex).Throw();
                Print("Unhandled exception, the app ends: " + ex);
                Environment.Exit(1);
            }
        }

        internal void Print(string text)
        {
            if (_output != null)
                _output.WriteLine(text);
        }

        internal MessageBoxResult Ask(string text, string caption, MessageBoxButton button)
        {
            Messages.Add(string.IsNullOrEmpty(caption) ? text : caption + ": " + text);
            Print("=== MessageBox " + caption + "\n" + text + "\n" + (button == MessageBoxButton.OK ? "[ok]" : "[ok] [cancel]"));
            string answer = null;
            if (_input != null)
                answer = _input.ReadLine();
            else if (Answers.Count > 0)
                answer = Answers.Dequeue() == MessageBoxResult.Cancel ? "cancel" : "ok";
            return button == MessageBoxButton.OKCancel && answer != null && answer.Trim() == "cancel" ? MessageBoxResult.Cancel : MessageBoxResult.OK;
        }

        internal void ShowTask(object task, string description)
        {
            LastTask = task;
            Print(description);
        }
    }
}
