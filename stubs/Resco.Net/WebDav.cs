// Stands in for Resco.Net of the Resco toolkit: a small working replacement written from the sample's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Resco.Net
{
	// A file or folder on a WebDAV server. Folder URLs end with '/'.
	public class WebDavFile : NetFile
	{
		private const string PropFind = "<propfind xmlns=\"DAV:\"><prop><resourcetype/><getcontentlength/><getlastmodified/></prop></propfind>";
		private static readonly XNamespace Dav = "DAV:";

		private WebDavFile(WebDavClient client, WebDavFile parent, string name, bool isDirectory)
		{
			Client = client;
			ParentDirectory = parent;
			Name = name;
			IsDirectory = isDirectory;
		}

		// The root folder of the server, e.g. "http://host/dav".
		public static WebDavFile Create(string server, string login, string password)
		{
			return new WebDavFile(new WebDavClient(server, login, password), null, string.Empty, true);
		}

		public WebDavClient Client { get; private set; }

		private WebDavFile Parent { get { return (WebDavFile)ParentDirectory; } }

		private string Url
		{
			get { return Parent == null ? Client.Server.TrimEnd('/') + "/" : Parent.ChildUrl(Name, IsDirectory); }
		}

		private string ChildUrl(string name, bool isDirectory)
		{
			return Url + Uri.EscapeDataString(name) + (isDirectory ? "/" : string.Empty);
		}

		public override NetRequest StartEnum(NetEnumCallback callback, object state)
		{
			NetRequest request = new NetRequest();
			ThreadPool.QueueUserWorkItem(delegate
			{
				NetEnumResult result;
				try { result = new NetEnumResult(List(request.Token), null, state); }
				catch (Exception ex) { result = new NetEnumResult(null, ex.Message, state); }
				request.Complete(() => callback(result));
			});
			return request;
		}

		public override void Rename(string newName, bool overwrite, NetAsyncCallback callback, object state)
		{
			Run(callback, state, () => Request("MOVE", Url, null,
				"Destination", Parent.ChildUrl(newName, IsDirectory), "Overwrite", overwrite ? "T" : "F"));
		}

		public override void Delete(NetAsyncCallback callback, object state)
		{
			Run(callback, state, () => Request("DELETE", Url, null));
		}

		public override void MakeDirectory(string name, NetAsyncCallback callback, object state)
		{
			Run(callback, state, () => Request("MKCOL", ChildUrl(name, true), null));
		}

		public override void Upload(Stream stream, string name, NetAsyncCallback callback, object state)
		{
			Run(callback, state, () => Request("PUT", ChildUrl(name, false), new StreamContent(stream)));
		}

		public override void Upload(string localPath, NetAsyncCallback callback, object state)
		{
			Run(callback, state, delegate
			{
				int count = 0;
				using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
					UploadFolder(store, LocalPath(localPath), ref count);
				return new NetAsyncResult(true, count + " files uploaded");
			});
		}

		public override void Download(string localPath, NetAsyncCallback callback, object state)
		{
			Run(callback, state, delegate
			{
				using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
				{
					if (!IsDirectory)
						return Get(store, LocalPath(localPath));
					Batch batch = new Batch { Callback = callback, State = state };
					DownloadFolder(store, LocalPath(localPath), batch);
					string text = batch.Done + " files downloaded" + (batch.Failed > 0 ? ", " + batch.Failed + " failed" : string.Empty);
					return new NetAsyncResult(batch.Failed == 0, batch.Stopped ? "Download stopped: " + text : text);
				}
			});
		}

		// The folder's children from a PROPFIND with Depth: 1, the folder itself left out.
		private List<NetFile> List(CancellationToken token)
		{
			using (HttpResponseMessage response = Client.Send("PROPFIND", Url,
				new StringContent(PropFind, Encoding.UTF8, "text/xml"), token, "Depth", "1"))
			{
				if (response.StatusCode != HttpStatusCode.MultiStatus)
					throw new Exception(WebDavClient.Text(response));
				XDocument doc = XDocument.Load(response.Content.ReadAsStream(token));
				Uri self = new Uri(Url);
				List<NetFile> files = new List<NetFile>();
				foreach (XElement r in doc.Descendants(Dav + "response"))
				{
					string href = r.Element(Dav + "href").Value.TrimEnd('/');
					if (PathOf(new Uri(self, href)) == PathOf(self))
						continue;
					string name = Uri.UnescapeDataString(href.Substring(href.LastIndexOf('/') + 1));
					WebDavFile file = new WebDavFile(Client, this, name, r.Descendants(Dav + "collection").Any());
					long.TryParse(Prop(r, "getcontentlength"), out file._size);
					DateTimeOffset time;
					if (DateTimeOffset.TryParse(Prop(r, "getlastmodified"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out time))
						file._time = time.UtcDateTime;
					files.Add(file);
				}
				return files;
			}
		}

		private static string PathOf(Uri url)
		{
			return Uri.UnescapeDataString(url.AbsolutePath).TrimEnd('/');
		}

		private static string Prop(XElement response, string name)
		{
			return (string)response.Descendants(Dav + name).FirstOrDefault() ?? string.Empty;
		}

		private void Run(NetAsyncCallback callback, object state, Func<NetAsyncResult> work)
		{
			ThreadPool.QueueUserWorkItem(delegate
			{
				NetAsyncResult result;
				try { result = work(); }
				catch (Exception ex) { result = new NetAsyncResult(false, ex.Message); }
				result.State = state;
				if (callback != null)
					callback(result);
			});
		}

		private NetAsyncResult Request(string method, string url, HttpContent content, params string[] headers)
		{
			using (HttpResponseMessage response = Client.Send(method, url, content, CancellationToken.None, headers))
				return new NetAsyncResult(response.IsSuccessStatusCode, WebDavClient.Text(response));
		}

		// GET of this file into the isolated-storage file path.
		private NetAsyncResult Get(IsolatedStorageFile store, string path)
		{
			using (HttpResponseMessage response = Client.Send("GET", Url, null, CancellationToken.None))
			{
				if (response.IsSuccessStatusCode)
					using (Stream file = store.CreateFile(path))
						response.Content.ReadAsStream().CopyTo(file);
				return new NetAsyncResult(response.IsSuccessStatusCode, WebDavClient.Text(response));
			}
		}

		// Throws at the first failure.
		private void UploadFolder(IsolatedStorageFile store, string dir, ref int count)
		{
			foreach (string name in store.GetFileNames(Combine(dir, "*")))
			{
				using (Stream file = store.OpenFile(Combine(dir, name), FileMode.Open, FileAccess.Read))
					Check(name, Request("PUT", ChildUrl(name, false), new StreamContent(file)));
				count++;
			}
			foreach (string name in store.GetDirectoryNames(Combine(dir, "*")))
			{
				NetAsyncResult result = Request("MKCOL", ChildUrl(name, true), null);
				if (!result.Response.StartsWith("405")) // 405: the folder exists
					Check(name, result);
				new WebDavFile(Client, this, name, true).UploadFolder(store, Combine(dir, name), ref count);
			}
		}

		private static void Check(string name, NetAsyncResult result)
		{
			if (!result.Succeeded)
				throw new Exception(name + ": " + result.Response);
		}

		// A failed file or subfolder is reported; a failed listing of this folder throws.
		private void DownloadFolder(IsolatedStorageFile store, string dir, Batch batch)
		{
			List<NetFile> files = List(CancellationToken.None);
			if (dir.Length > 0)
				store.CreateDirectory(dir);
			foreach (WebDavFile file in files)
			{
				if (batch.Stopped)
					return;
				try
				{
					if (file.IsDirectory)
						file.DownloadFolder(store, Combine(dir, file.Name), batch);
					else
					{
						NetAsyncResult result = file.Get(store, Combine(dir, file.Name));
						if (result.Succeeded)
							batch.Done++;
						else
							batch.Fail(file, result.Response);
					}
				}
				catch (Exception ex) { batch.Fail(file, ex.Message); }
			}
		}

		private static string LocalPath(string path)
		{
			return path.Replace('\\', '/').Trim('/');
		}

		private static string Combine(string dir, string name)
		{
			return dir.Length == 0 ? name : dir + "/" + name;
		}

		// Counts the files of a download, and reports the failed ones.
		private class Batch
		{
			public NetAsyncCallback Callback;
			public object State;
			public int Done, Failed;
			public bool Stopped;

			public void Fail(NetFile file, string response)
			{
				Failed++;
				PartialNetAsyncResult partial = new PartialNetAsyncResult(file, response, State);
				if (Callback != null)
					Callback(partial);
				Stopped = !partial.Continue;
			}
		}
	}

	// A WebDAV server and the account used on it (HTTP Basic authentication).
	public class WebDavClient
	{
		private readonly HttpClient _http = new HttpClient();

		public WebDavClient(string server, string login, string password)
		{
			Server = server;
			string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(login + ":" + password));
			_http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", credentials);
		}

		public string Server { get; private set; }

		// Sends a request synchronously; headers are name, value pairs.
		internal HttpResponseMessage Send(string method, string url, HttpContent content, CancellationToken token, params string[] headers)
		{
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
			request.Content = content;
			for (int i = 0; i < headers.Length; i += 2)
				request.Headers.TryAddWithoutValidation(headers[i], headers[i + 1]);
			return _http.Send(request, HttpCompletionOption.ResponseHeadersRead, token);
		}

		internal static string Text(HttpResponseMessage response)
		{
			return (int)response.StatusCode + " " + response.ReasonPhrase;
		}
	}
}
