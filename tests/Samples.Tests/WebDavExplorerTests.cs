/*
 * Drives WebDavExplorer against a real WebDAV server started by webdav-server.sh. The script
 * prints NAME=value lines, and Bash copies them into environment variables that Env reads as
 * WEBDAV_SERVER, WEBDAV_LOGIN and WEBDAV_PASSWORD. The static constructor starts the server once
 * unless WEBDAV_SERVER is already set. Each test starts the app, waits for server replies after
 * its taps, and undoes server-side changes with shell commands run in the data folder. Dispose
 * removes the whole isolated store, which also clears downloaded files.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;
using Resco.Net;
using Xunit;

namespace Samples.Tests
{
    // Needs webdav-server.sh: started here when WEBDAV_SERVER is unset.
    public class WebDavExplorerTests : IDisposable
    {
        /// <summary>
        /// Prefix for shell commands that must run inside the server's data folder.
        /// </summary>
        private const string Data = "cd /tmp/webdav-explorer/data && ";
        private PhoneHost _phone;

        static WebDavExplorerTests()
        {
            // With blocking requests, the pool's minimum decides how many can run at once without
            // waiting for the pool to add threads.
            ThreadPool.SetMinThreads(9, 9); // requests block pool threads
            // When WEBDAV_SERVER is already set, the tests use that server instead of starting
            // one.
            if (Env("SERVER") == null)
                Server("");
        }

        private static string Env(string name) => Environment.GetEnvironmentVariable("WEBDAV_" + name);

        /// <summary>
        /// The script path is relative to the test binary folder, five levels up.
        /// </summary>
        private static void Server(string arg) => Bash("bash " + AppContext.BaseDirectory + "../../../../../005_WebDavExplorer/webdav-server.sh " + arg);

        private static void Bash(string command)
        {
            var p = Process.Start(new ProcessStartInfo("bash", new[] { "-c", command }) { RedirectStandardOutput = true });
            foreach (var line in p.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries))
                Environment.SetEnvironmentVariable(line.Split('=')[0], line.Split('=', 2)[1]);
            p.WaitForExit();
        }

        private void Start()
        {
            _phone = PhoneHost.Start(() => new WebDavExplorer.App());
            _phone.Wait(1000);
        }

        private void Do(params string[] taps)
        {
            foreach (var t in taps)
                _phone.Tap(t);
            _phone.Wait(500);
        }

        /// <summary>
        /// Only NetFile items are listed, so the loading placeholder is left out.
        /// </summary>
        private string Names => string.Join(" ", _phone.Find<ListBox>("ContentList").ItemsSource.OfType<NetFile>().Select(f => f.Name));
        private string Title => _phone.Find<TextBlock>("PageTitle").Text;
        private string Last => _phone.Messages.Last();

        private static string Stored(string path)
        {
            using (var r = new StreamReader(IsolatedStorageFile.GetUserStoreForApplication().OpenFile(path, FileMode.Open)))
                return r.ReadToEnd();
        }

        public void Dispose() => IsolatedStorageFile.GetUserStoreForApplication().Remove();

        [Fact]
        public void Browse()
        {
            Start();
            Assert.Equal("Documents Photos readme.txt", Names);
            // The size of readme.txt is shown as "46 B", followed by a time ending in two minute
            // digits.
            Assert.Matches(@"46 B\s+.+:\d\d", _phone.Screen());
            Do("Documents");
            Assert.Equal("Documents", Title);
            Assert.Equal("notes.txt", Names);
            _phone.Back();
            // The root folder's title is the server address itself.
            Assert.Equal(Env("SERVER"), Title);
            _phone.Tap("Loading"); // the placeholder while the folder loads
            Assert.Equal(Visibility.Collapsed, _phone.Find<ListBox>("PopupList").Visibility);
            _phone.Wait(500);
            Assert.Equal("Documents Photos readme.txt", Names);
            _phone.Back();
            Assert.True(_phone.IsClosed);
        }

        [Fact]
        public void CancelledNotice()
        {
            _phone = PhoneHost.Start(() => new WebDavExplorer.App(), new StringReader("cancel"));
            Do("new folder", "upload", "upload isolated storage", "download folder");
            Assert.Single(_phone.Messages);
            _phone.Back();
            Assert.True(_phone.IsClosed);
        }

        [Fact]
        public void FileJobs()
        {
            Start();
            Do("upload");
            Assert.Equal("Documents Photos readme.txt Test.txt", Names);
            Do("Test.txt", "download");
            Assert.StartsWith("This is a WebDAV", Stored("Test.txt"));
            Do("Test.txt", "rename");
            _phone.Type("RenameBox", "a.txt");
            Do("rename");
            Assert.Equal("Documents Photos a.txt readme.txt", Names);
            int shown = _phone.Messages.Count;
            // Renaming a file to its own name shows no message.
            Do("a.txt", "rename", "rename");
            Assert.Equal(shown, _phone.Messages.Count);
            Do("a.txt", "delete");
            Assert.Equal("Documents Photos readme.txt", Names);
            Do("new folder");
            Assert.Equal("Documents NewFolder Photos readme.txt", Names);
            Do("NewFolder", "upload isolated storage");
            // Removing NewFolder on the server brings the data back to its starting state;
            // Test.txt still shows in the app's list afterwards.
            Bash(Data + "rm -r NewFolder");
            Assert.Contains("Test.txt", Names);
        }

        [Fact]
        public void DownloadFolder()
        {
            Start();
            Do("download folder");
            Assert.Equal("Request Suceeded:\n\n3 files downloaded", Last);
            Assert.StartsWith("Notes", Stored("Documents/notes.txt"));
            // Setting mode 0 makes two files unreadable, so their downloads fail; the Cancel
            // answer stops the job at the first failure, and permissions are restored before the
            // assertions run.
            Bash(Data + "chmod 0 readme.txt Documents/notes.txt");
            _phone.Answers.Enqueue(MessageBoxResult.Cancel);
            Do("download folder");
            Bash(Data + "chmod 644 readme.txt Documents/notes.txt");
            Assert.Single(_phone.Messages, m => m.Contains("download Failed"));
            Assert.Contains("Download stopped", Last);
        }

        [Fact]
        public void AbortedEnum()
        {
            var called = false;
            // Aborting right after StartEnum means the callback must not run within the next 500
            // ms.
            WebDavFile.Create(Env("SERVER"), Env("LOGIN"), Env("PASSWORD")).StartEnum(r => called = true, null).Abort();
            Thread.Sleep(500);
            Assert.False(called);
        }

        [Fact]
        public void StoppedServer()
        {
            // With the server stopped, creating a folder fails with a refused connection; the
            // server is restarted before the assertions so that a failing assertion cannot leave
            // it down for later tests.
            Server("stop");
            Start();
            Do("new folder");
            Server("");
            Assert.Contains("refused", _phone.Messages[1]);
            Assert.StartsWith("Request Failed", Last);
        }
    }
}
