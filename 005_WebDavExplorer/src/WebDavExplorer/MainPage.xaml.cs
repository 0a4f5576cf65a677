using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Resco.Net;
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Phone.Controls;
using System.IO;

namespace WebDavExplorer
{
	public partial class MainPage : PhoneApplicationPage
	{
		#region Webdav test account - mydisk.se
			/// <summary>
			/// Each value is read once at type initialization; an unset variable falls back to the
			/// built-in demo value.
			/// </summary>
			static readonly string WebDavServer = Environment.GetEnvironmentVariable("WEBDAV_SERVER") ?? "https://mydisk.se/demo-account";
			static readonly string WebDavLogin = Environment.GetEnvironmentVariable("WEBDAV_LOGIN") ?? "demo-account";
			static readonly string WebDavPassword = Environment.GetEnvironmentVariable("WEBDAV_PASSWORD") ?? "<password>";
		#endregion

		#region Dummy Item class used for "Loading" ListBox's string
			public class DummyItem
			{
				public DummyItem(string name) { Name = name; }
				public string Name { get; private set; }
				public string SizeText { get { return string.Empty; } }
				public string TimeText { get { return string.Empty; } }
			}
		#endregion

		#region private Members  Variables

			/// <summary>
			/// The browsed folder.
			/// </summary>
			private NetFile _Folder;
			/// <summary>
			/// File enumerate request. Aborted when changing directory.
			/// We check this variable in the callback to distinguish the ongoing request
			/// from requests already aborted.
			/// </summary>
			private NetRequest _CurrentEnumRequest;

			/// <summary>
			/// Current directory file list.
			/// </summary>
			private List<NetFile> _Files = new List<NetFile>();
			/// <summary>
			/// Set by OnRename and cleared by HideRenameBox; OnRenameButton reads it while the pane
			/// is visible.
			/// </summary>
			private NetFile _RenamingFile;
		#endregion

		#region Constructor
			// Constructor
			public MainPage()
			{
				InitializeComponent();

				this.Loaded += new RoutedEventHandler(MainPage_Loaded);
			}

		#endregion

		#region Navigation helpers
		/// <summary>
		/// Tries to navigate to the parent the directory
		/// </summary>
		/// <returns>Navigation Succeeded</returns>
		private bool OnFolderUp()
		{
			// At the root ParentDirectory is null, and false lets the back key leave the page.
			if (_Folder != null && _Folder.ParentDirectory != null)
			{
				SelectFolder(_Folder.ParentDirectory);
				return true;
			}
			return false;
		}
		#endregion

		#region File list methods

		/// <summary>
		/// Refreshes the list data.
		/// </summary>
		private void RefreshList()
		{
			// Runs through the dispatcher because the callers may be worker threads. Clearing
			// ItemsSource first forces a rebind, since List<T> raises no change notifications.
			Dispatcher.BeginInvoke(delegate()
			{
				ContentList.ItemsSource = null;
				ContentList.ItemsSource = _Files;
			});
		}

		/// <summary>
		/// Changes the currently browsed file.
		/// </summary>
		/// <param name="folder">The browsed folder.</param>
		private void SelectFolder(NetFile folder)
		{
			_Folder = folder;

			// An empty name marks the server root, which is titled with the server instead. The
			// cast requires such a folder to be a WebDavFile.
			PageTitle.Text = (folder.Name != string.Empty) ? folder.Name : ((WebDavFile)folder).Client.Server;

			NetRequest previousRequest = this._CurrentEnumRequest;
			if (previousRequest != null)
			{
				this._CurrentEnumRequest = null;
				previousRequest.Abort();
			}

			List<DummyItem> loading = new List<DummyItem>();
			loading.Add(new DummyItem("Loading"));
			// A single placeholder row is shown until the enumeration callback replaces the list.
			ContentList.ItemsSource = loading;

			// The folder is passed as state so the callback can drop results for a folder that is
			// no longer browsed.
			_CurrentEnumRequest = _Folder.StartEnum(new NetEnumCallback(this.DefaultEnumCallback), folder);
		}

		#endregion

		#region Callback methods

		private void DefaultEnumCallback(NetEnumResult er)
		{
			NetFile f = (NetFile)er.State;
			//Filled apart: the shown list changes only for the browsed folder
			List<NetFile> files = new List<NetFile>();
			try
			{
				NetFile f2;
				// Insertion sort: directories come before files, and each group is ordered by
				// name, ignoring case in the current culture. Equal names keep their arrival
				// order. Example: b.txt, Docs, a.txt arrive and become Docs, a.txt, b.txt.
				while ((f2 = er.GetNextFile()) != null)
				{
					int i = 0;
					for (; i < files.Count; i++)
					{
						if (f2.IsDirectory != files[i].IsDirectory)
						{
							if (f2.IsDirectory)
								break;
							else
								continue;
						}
						if (0 > string.Compare(f2.Name, files[i].Name, StringComparison.CurrentCultureIgnoreCase))
							break;
					}
					files.Insert(i, f2);
				}
			}
			catch (Exception ex)
			{
				// Errors for a folder no longer browsed are dropped silently. The message box goes
				// through the dispatcher because the callback may run on a worker thread.
				if (object.ReferenceEquals(f, _Folder))
				{
					//Worker thread trying to change controls on gui thread:
					Dispatcher.BeginInvoke(() => MessageBox.Show(ex.Message));
				}
			}
			// Files read before an error are still shown for the current folder.
			if (object.ReferenceEquals(f, _Folder))
			{
				_Files = files;
				_CurrentEnumRequest = null;
				RefreshList();
			}
		}

		private void DefaultAsyncCallback(NetAsyncResult ar)
		{
			// A partial result carries one file; successes are ignored and only failures prompt
			// the user.
			if (ar is PartialNetAsyncResult)
			{

				PartialNetAsyncResult dr = ar as PartialNetAsyncResult;
				if (!dr.Succeeded)
				{
					// Blocks this thread until the user answers, so dr.Continue is set before the
					// callback returns. This must run off the UI thread: the dialog is queued to
					// the same dispatcher, and WaitOne there would never return.
					ManualResetEvent uiEvent = new ManualResetEvent(false);
					this.Dispatcher.BeginInvoke(delegate()
					{
						dr.Continue = MessageBox.Show(dr.File.Name + " - download Failed.\nContinue?" + "\n\nResponse:\n" + dr.Response, string.Empty, MessageBoxButton.OKCancel) == MessageBoxResult.OK;
						uiEvent.Set();
					});
					uiEvent.WaitOne();
					uiEvent.Dispose();
				}
			}
			else
			{
				Dispatcher.BeginInvoke(() =>
						{
							if (ar.Succeeded)
							{
								MessageBox.Show("Request Suceeded:\n\n" + ar.Response);
								// Success re-enumerates the current folder so the list shows the
								// change.
								this.SelectFolder(_Folder);
							}
							else
							{
								MessageBox.Show("Request Failed:\n\n" + ar.Response);
							}
						});
			}
		}
		#endregion

		#region Popup Menu - rename,download ,delete

		#region Rename
		/// <summary>
		/// Rename file and hide the original File Manipulation
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void OnRename(object sender, MouseButtonEventArgs e)
		{
			if (ContentList.SelectedItem != null)
			{
				//Saves the renaming file reference:
				_RenamingFile = ContentList.SelectedItem as NetFile;

				//Prepares controls:
				RenameBox.Text = _RenamingFile.Name;
				RenamePane.Visibility = Visibility.Visible;

				//Focuses and shows keyboard:
				RenameBox.Focus();
			}
			HidePopup();
		}

		private void OnRenameButton(object sender, RoutedEventArgs e)
		{
			// An unchanged name sends no request.
			if (_RenamingFile.Name != RenameBox.Text)
			{
				_RenamingFile.Rename(RenameBox.Text, false, new NetAsyncCallback(DefaultAsyncCallback), null);
			}
			HideRenameBox();
		}

		private void OnHideRenameBox(object sender, RoutedEventArgs e)
		{
			// Only a tap on the pane itself, not on its child controls, closes the box.
			if (e.OriginalSource == sender)
				HideRenameBox();
		}
		private void HideRenameBox()
		{
			RenamePane.Visibility = Visibility.Collapsed;
			_RenamingFile = null;
		}
		#endregion

		/// <summary>
		/// Delete file and hide the original File Manipulation
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void OnDelete(object sender, MouseButtonEventArgs e)
		{
			if (ContentList.SelectedItem != null)
			{
				NetFile selectedFile = ContentList.SelectedItem as NetFile;
				selectedFile.Delete(new NetAsyncCallback(DefaultAsyncCallback), selectedFile);
			}

			HidePopup();
		}

		/// <summary>
		/// Download file and hide the original File Manipulation
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void OnDownload(object sender, MouseButtonEventArgs e)
		{
			if (ContentList.SelectedItem != null)
			{
				NetFile selectedFile = ContentList.SelectedItem as NetFile;
				selectedFile.Download(selectedFile.Name, new NetAsyncCallback(DefaultAsyncCallback), null);
			}
			HidePopup();
		}
		#endregion

		#region MainPage events - button click  

		/// <summary>
		/// Creates a new folder
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void appbar_NewFolder(object sender, EventArgs e)
		{
			if (_Folder != null)
				_Folder.MakeDirectory("NewFolder", new NetAsyncCallback(DefaultAsyncCallback), null);
		}

		/// <summary>
		/// Creates a new small file and upload it to the current folder.
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void appbar_Upload(object sender, EventArgs e)
		{
			//Generates a short content:
			string data = "This is a WebDAV Explorer sample test content.";
			MemoryStream stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(data));

			//Begin upload and register method to be called on completion:
			if (_Folder != null)
				_Folder.Upload(stream, "Test.txt", new NetAsyncCallback(DefaultAsyncCallback), null);
		}

		/// <summary>
		/// Starts the Upload process to upload the isolated storage content
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void appbar_UploadIsolatedStore(object sender, EventArgs e)
		{
			/*Specifying "\\" root folder of the isolated storage, will upload its whole content.*/
			if (_Folder != null)
				_Folder.Upload(@"\", new NetAsyncCallback(DefaultAsyncCallback), null);
		}

		/// <summary>
		/// Starts the Download process to download the current folder into the isolated storage.
		/// </summary>
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void appbar_DownloadFolder(object sender, EventArgs e)
		{
			/*"\\" is the root folder of the isolated storage.*/
			if (_Folder != null)
				_Folder.Download(@"\", new NetAsyncCallback(DefaultAsyncCallback), null);
		}

		private void ContentList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// While the popup is open, a selection change only closes it. Setting SelectedIndex to
			// -1 raises SelectionChanged again, and that second call finds no NetFile and does
			// nothing.
			if (PopupList.Visibility == Visibility.Visible)
			{ //Hide the Popup, show next tap will show the new Popup
				PopupList.Visibility = Visibility.Collapsed;
				ContentList.SelectedIndex = -1;
				return;
			}

			// Placeholder rows are DummyItem, not NetFile, so tapping them does nothing.
			if (ContentList.SelectedItem is NetFile)
			{
				NetFile selectedFile = (NetFile)ContentList.SelectedItem;
				//Select the file:
				if (selectedFile.IsDirectory)
					SelectFolder(selectedFile);
				else
					ShowPopup();
			}
		}
		private void ShowPopup()
		{
			PopupList.SelectedIndex = -1;
			PopupList.Visibility = Visibility.Visible;
		}

		private void PopupList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			HidePopup();
		}
		protected void HidePopup()
		{
			PopupList.Visibility = Visibility.Collapsed;
			// Clearing the selection lets the same item raise SelectionChanged when tapped again.
			ContentList.SelectedIndex = -1;
		}

		/// <summary>
		/// Navigate to test accont - mydisk.se
		/// </summary>		
		/// <param name="sender">sender</param>
		/// <param name="e">e</param>
		private void MainPage_Loaded(object sender, RoutedEventArgs e)
		{
			if (
				MessageBox.Show(
				"This sample uses the demo account on \"mydisk.se\" WebDAV server.\r\n\r\nContoso does not take responsibility about the content which is uploaded under this account.\r\n\r\nIf you want to test your own account, please change the variables WebDavServer,WebDavLogin and WebDavPassword located in MainPage.xaml.cs source file.",
				"Contoso WebDAV Explorer",
				MessageBoxButton.OKCancel)
				== MessageBoxResult.OK)
			{
				// If the user cancels, _Folder stays null, and the app bar handlers do nothing.
				SelectFolder(
					WebDavFile.Create(WebDavServer, WebDavLogin, WebDavPassword));
			}
		}

		protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
		{
			// Back closes the popup first, then the rename pane, then moves up a folder. It leaves
			// the page only when OnFolderUp returns false.
			if (PopupList.Visibility == Visibility.Visible)
			{
				HidePopup();
				e.Cancel = true;
			}
			else if (RenamePane.Visibility == Visibility.Visible)
			{
				HideRenameBox();
				e.Cancel = true;
			}
			else
				e.Cancel = this.OnFolderUp();

			//forward to base control:
			base.OnBackKeyPress(e);
		}

		/// <summary>
		/// Reopens the popup for a tap on an already selected file, which raises no
		/// SelectionChanged. A gesture without inertia that moves less than 10 on both axes counts
		/// as a tap.
		/// </summary>
		private void ContentList_ManipulationCompleted(object sender, System.Windows.Input.ManipulationCompletedEventArgs e)
		{
			//found Air HTC Radar tap:
			if (!e.Handled && !e.IsInertial && ContentList.SelectedItem is NetFile)
			{
				var touch = e.TotalManipulation.Translation;
				if (Math.Abs(touch.X) < 10 && Math.Abs(touch.Y) < 10)
					ShowPopup();
			}
		}
		#endregion

	}
}
