// Stands in for Resco.Net of the Resco toolkit: a small working replacement written from the sample's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Resco.Net
{
	public delegate void NetEnumCallback(NetEnumResult result);
	public delegate void NetAsyncCallback(NetAsyncResult result);

	// A file or folder on a server. Every operation runs on a worker thread and calls back there.
	public abstract class NetFile
	{
		protected long _size;
		protected DateTime _time;

		public string Name { get; protected set; }
		public bool IsDirectory { get; protected set; }
		// The folder this file was listed in; null for the root.
		public NetFile ParentDirectory { get; protected set; }

		public string SizeText
		{
			get
			{
				if (IsDirectory)
					return string.Empty;
				if (_size < 1024)
					return _size + " B";
				if (_size < 1024 * 1024)
					return (_size / 1024.0).ToString("0.#") + " kB";
				return (_size / 1048576.0).ToString("0.#") + " MB";
			}
		}

		public string TimeText
		{
			get { return _time == DateTime.MinValue ? string.Empty : _time.ToLocalTime().ToString("g"); }
		}

		public abstract NetRequest StartEnum(NetEnumCallback callback, object state);
		public abstract void Rename(string newName, bool overwrite, NetAsyncCallback callback, object state);
		public abstract void Delete(NetAsyncCallback callback, object state);
		// A file into the isolated-storage file localPath, a folder's content into the folder localPath.
		public abstract void Download(string localPath, NetAsyncCallback callback, object state);
		public abstract void MakeDirectory(string name, NetAsyncCallback callback, object state);
		public abstract void Upload(Stream stream, string name, NetAsyncCallback callback, object state);
		// The content of the isolated-storage folder localPath ("\" is its root) into this folder.
		public abstract void Upload(string localPath, NetAsyncCallback callback, object state);
	}

	// A running request. After Abort() its callback is never called.
	public class NetRequest
	{
		private readonly object _lock = new object();
		private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		private bool _aborted;

		internal CancellationToken Token { get { return _cancel.Token; } }

		public void Abort()
		{
			lock (_lock)
				_aborted = true;
			_cancel.Cancel();
		}

		// Calls back under the lock, so an Abort() that returned has stopped the callback for good.
		internal void Complete(Action callback)
		{
			lock (_lock)
			{
				if (!_aborted)
					callback();
			}
		}
	}

	// The files of an enumerated folder, or the error that the enumeration met.
	public class NetEnumResult
	{
		private readonly List<NetFile> _files;
		private readonly string _error;
		private int _next;

		internal NetEnumResult(List<NetFile> files, string error, object state)
		{
			_files = files;
			_error = error;
			State = state;
		}

		public object State { get; private set; }

		// The next file; null at the end. Throws when the request failed.
		public NetFile GetNextFile()
		{
			if (_error != null)
				throw new Exception(_error);
			return _next < _files.Count ? _files[_next++] : null;
		}
	}

	public class NetAsyncResult
	{
		internal NetAsyncResult(bool succeeded, string response)
		{
			Succeeded = succeeded;
			Response = response;
		}

		public bool Succeeded { get; private set; }
		// The server's status and text, e.g. "201 Created", or the error met.
		public string Response { get; private set; }
		public object State { get; internal set; }
	}

	// One file of a folder download that failed; clear Continue to stop the download.
	public class PartialNetAsyncResult : NetAsyncResult
	{
		internal PartialNetAsyncResult(NetFile file, string response, object state) : base(false, response)
		{
			File = file;
			State = state;
			Continue = true;
		}

		public NetFile File { get; private set; }
		public bool Continue { get; set; }
	}
}
