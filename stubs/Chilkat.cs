// Stands in for the Chilkat .NET components (Zip, Ftp2, SFtp, SFtpDir, SFtpFile, SshKey) as called by
// IDZip.cs and IDFTP.cs: only the members those files use, handing the work on to the served packages
// SharpZipLib (zip, with password), FluentFTP (FTP) and SSH.NET (SFTP, password or key login).
// UnlockComponent needs no key here: every component is usable as it is.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SZip = ICSharpCode.SharpZipLib.Zip;

namespace Chilkat
{
	/// <summary>Zip archive: NewZip/AppendFiles/WriteZipAndClose to write, OpenZip/Unzip to extract.</summary>
	public class Zip
	{
		private string zipPath;
		private string password;
		private readonly List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>(); // entry name, local file ("" = directory)
		private SZip.ZipFile opened;

		public string LastErrorText { get; private set; } = "";
		public string TempDir { get; set; } = "";
		/// <summary>On writing: encrypt the entries; after OpenZip: whether the archive holds encrypted entries.</summary>
		public bool PasswordProtect { get; set; }

		public bool UnlockComponent(string code) { return true; }
		public void SetPassword(string pwd) { password = pwd; }

		public bool NewZip(string path)
		{
			CloseZip();
			entries.Clear();
			zipPath = path;
			PasswordProtect = false;
			LastErrorText = "";
			return true;
		}

		/// <summary>"dir/*" adds the folder's contents (recursing when asked) with paths relative to dir.</summary>
		public bool AppendFiles(string pattern, bool recurse)
		{
			try
			{
				string dir = Path.GetDirectoryName(pattern);
				string mask = Path.GetFileName(pattern);
				if (string.IsNullOrEmpty(dir)) dir = ".";
				foreach (string f in Directory.GetFileSystemEntries(dir, mask, recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
				{
					string rel = f.Substring(dir.Length).TrimStart('/', '\\').Replace('\\', '/');
					bool isDir = Directory.Exists(f);
					entries.Add(new KeyValuePair<string, string>(isDir ? rel + "/" : rel, isDir ? "" : f));
				}
				return true;
			}
			catch (Exception e) { LastErrorText = e.Message; return false; }
		}

		/// <summary>Adds one file (under its own name) or one directory tree (under the directory's name).</summary>
		public bool AppendOneFileOrDir(string path, bool saveExtraPath)
		{
			try
			{
				if (Directory.Exists(path))
				{
					string name = Path.GetFileName(path.TrimEnd('/', '\\'));
					entries.Add(new KeyValuePair<string, string>(name + "/", ""));
					string parent = Path.GetDirectoryName(path.TrimEnd('/', '\\'));
					foreach (string f in Directory.GetFileSystemEntries(path, "*", SearchOption.AllDirectories))
					{
						string rel = f.Substring(parent.Length).TrimStart('/', '\\').Replace('\\', '/');
						bool isDir = Directory.Exists(f);
						entries.Add(new KeyValuePair<string, string>(isDir ? rel + "/" : rel, isDir ? "" : f));
					}
				}
				else if (File.Exists(path))
					entries.Add(new KeyValuePair<string, string>(saveExtraPath ? path.TrimStart('/').Replace('\\', '/') : Path.GetFileName(path), path));
				else
					throw new FileNotFoundException("File not found: " + path);
				return true;
			}
			catch (Exception e) { LastErrorText = e.Message; return false; }
		}

		public bool WriteZipAndClose()
		{
			try
			{
				using (SZip.ZipOutputStream zs = new SZip.ZipOutputStream(File.Create(zipPath)))
				{
					if (PasswordProtect && !string.IsNullOrEmpty(password))
						zs.Password = password;
					foreach (KeyValuePair<string, string> e in entries)
					{
						SZip.ZipEntry ze = new SZip.ZipEntry(e.Key);
						if (e.Value.Length > 0)
							ze.DateTime = File.GetLastWriteTime(e.Value);
						zs.PutNextEntry(ze);
						if (e.Value.Length > 0)
							using (FileStream fs = File.OpenRead(e.Value))
								fs.CopyTo(zs);
						zs.CloseEntry();
					}
				}
				entries.Clear();
				return true;
			}
			catch (Exception e) { LastErrorText = e.Message; return false; }
		}

		public bool OpenZip(string path)
		{
			try
			{
				CloseZip();
				zipPath = path;
				opened = new SZip.ZipFile(path);
				PasswordProtect = opened.Cast<SZip.ZipEntry>().Any(z => z.IsCrypted);
				return true;
			}
			catch (Exception e) { LastErrorText = e.Message; return false; }
		}

		/// <summary>Extracts every entry under dir; returns the number of files and directories, -1 on failure.</summary>
		public int Unzip(string dir)
		{
			try
			{
				if (opened == null) throw new InvalidOperationException("No zip opened");
				if (!string.IsNullOrEmpty(password)) opened.Password = password;
				int n = 0;
				string root = Path.GetFullPath(dir);
				foreach (SZip.ZipEntry ze in opened)
				{
					string target = Path.GetFullPath(Path.Combine(root, ze.Name.Replace('\\', '/')));
					if (!target.StartsWith(root)) continue;
					if (ze.IsDirectory) Directory.CreateDirectory(target);
					else
					{
						Directory.CreateDirectory(Path.GetDirectoryName(target));
						using (Stream s = opened.GetInputStream(ze))
						using (FileStream fs = File.Create(target))
							s.CopyTo(fs);
					}
					n++;
				}
				return n;
			}
			catch (Exception e) { LastErrorText = e.Message; return -1; }
		}

		public void CloseZip()
		{
			if (opened != null) { opened.Close(); opened = null; }
		}
	}

	/// <summary>FTP client over FluentFTP; the listing getters read the current remote directory.</summary>
	public class Ftp2
	{
		private FluentFTP.FtpClient client;
		private FluentFTP.FtpListItem[] listing;

		public string Hostname { get; set; } = "";
		public string Username { get; set; } = "";
		public string Password { get; set; } = "";
		public int Port { get; set; } = 21;
		/// <summary>Seconds.</summary>
		public int ConnectTimeout { get; set; } = 30;
		public bool Passive { get; set; } = true;
		public string LastErrorText { get; private set; } = "";
		public bool IsConnected { get { return client != null && client.IsConnected; } }

		public bool UnlockComponent(string code) { return true; }

		private bool Run(Action a)
		{
			try { a(); LastErrorText = ""; return true; }
			catch (Exception e) { LastErrorText = e.Message + (e.InnerException != null ? ": " + e.InnerException.Message : ""); return false; }
		}

		public bool Connect()
		{
			return Run(() =>
			{
				client = new FluentFTP.FtpClient(Hostname, Port, Username, Password);
				if (ConnectTimeout > 0) client.ConnectTimeout = ConnectTimeout * 1000;
				client.DataConnectionType = Passive ? FluentFTP.FtpDataConnectionType.AutoPassive : FluentFTP.FtpDataConnectionType.AutoActive;
				client.Connect();
				listing = null;
			});
		}

		public bool Disconnect()
		{
			return Run(() => { if (client != null) { client.Disconnect(); client.Dispose(); client = null; } listing = null; });
		}

		private FluentFTP.FtpListItem[] Listing()
		{
			if (listing == null)
				listing = client.GetListing().Where(i => i.Name != "." && i.Name != "..").ToArray();
			return listing;
		}

		public int NumFilesAndDirs
		{
			get
			{
				try { return Listing().Length; }
				catch (Exception e) { LastErrorText = e.Message; return -1; }
			}
		}
		public string GetFilename(int i) { return Listing()[i].Name; }
		public bool GetIsDirectory(int i) { return Listing()[i].Type == FluentFTP.FtpFileSystemObjectType.Directory; }
		public long GetSize(int i) { return Listing()[i].Size; }
		public DateTime GetLastModifiedTime(int i) { return Listing()[i].Modified; }

		public bool RenameRemoteFile(string from, string to) { listing = null; return Run(() => client.Rename(from, to)); }

		public bool PutFile(string local, string remote)
		{
			listing = null;
			return Run(() =>
			{
				if (client.UploadFile(local, remote, FluentFTP.FtpRemoteExists.Overwrite) != FluentFTP.FtpStatus.Success)
					throw new IOException("Upload of " + local + " failed");
			});
		}

		public bool GetFile(string remote, string local)
		{
			return Run(() =>
			{
				if (client.DownloadFile(local, remote, FluentFTP.FtpLocalExists.Overwrite) != FluentFTP.FtpStatus.Success)
					throw new IOException("Download of " + remote + " failed");
			});
		}

		public bool SetTypeAscii() { return Run(() => { client.UploadDataType = client.DownloadDataType = FluentFTP.FtpDataType.ASCII; }); }
		public bool SetTypeBinary() { return Run(() => { client.UploadDataType = client.DownloadDataType = FluentFTP.FtpDataType.Binary; }); }
		public bool DeleteRemoteFile(string name) { listing = null; return Run(() => client.DeleteFile(name)); }
		public bool ChangeRemoteDir(string dir) { listing = null; return Run(() => client.SetWorkingDirectory(dir)); }
		public bool CreateRemoteDir(string dir) { listing = null; return Run(() => client.CreateDirectory(dir)); }
		public bool RemoveRemoteDir(string dir) { listing = null; return Run(() => client.DeleteDirectory(dir)); }

		/// <summary>Sends a raw command and returns the server's reply ("code message").</summary>
		public string SendCommand(string cmd)
		{
			listing = null;
			string ret = null;
			Run(() => { FluentFTP.FtpReply r = client.Execute(cmd); ret = r.Code + " " + r.Message; });
			return ret;
		}
	}

	/// <summary>SFTP client over SSH.NET. Connect keeps the address; the authentication opens the session.</summary>
	public class SFtp
	{
		private Renci.SshNet.SftpClient client;
		private string host;
		private int port;
		private readonly Dictionary<string, string[]> handles = new Dictionary<string, string[]>(); // handle -> {path, access, disposition}
		private int nextHandle;

		public int ConnectTimeoutMs { get; set; } = 30000;
		public string LastErrorText { get; private set; } = "";
		public bool IsConnected { get { return client != null && client.IsConnected; } }

		public bool UnlockComponent(string code) { return true; }

		private bool Run(Action a)
		{
			try { a(); LastErrorText = ""; return true; }
			catch (Exception e) { LastErrorText = e.Message; return false; }
		}

		public bool Connect(string hostname, int p)
		{
			return Run(() =>
			{
				// Checks that the peer answers, as the SSH transport would.
				using (System.Net.Sockets.TcpClient t = new System.Net.Sockets.TcpClient())
					if (!t.ConnectAsync(hostname, p).Wait(ConnectTimeoutMs > 0 ? ConnectTimeoutMs : 30000))
						throw new TimeoutException("Connect to " + hostname + ":" + p + " timed out");
				// Unlike Chilkat, where Connect performs the SSH handshake, only a TCP connection
				// is tried here. A host that accepts TCP but is not an SSH server passes Connect
				// and fails only at AuthenticatePw or AuthenticatePk.
				host = hostname;
				port = p;
			});
		}

		private bool Open(Renci.SshNet.ConnectionInfo ci)
		{
			return Run(() =>
			{
				if (ConnectTimeoutMs > 0) ci.Timeout = TimeSpan.FromMilliseconds(ConnectTimeoutMs);
				client = new Renci.SshNet.SftpClient(ci);
				client.Connect();
			});
		}

		public bool AuthenticatePw(string user, string pwd)
		{
			return Open(new Renci.SshNet.ConnectionInfo(host, port, user, new Renci.SshNet.PasswordAuthenticationMethod(user, pwd)));
		}

		public bool AuthenticatePk(string user, SshKey key)
		{
			Renci.SshNet.PrivateKeyFile pk;
			try { pk = key.ToPrivateKeyFile(); }
			catch (Exception e) { LastErrorText = e.Message; return false; }
			return Open(new Renci.SshNet.ConnectionInfo(host, port, user, new Renci.SshNet.PrivateKeyAuthenticationMethod(user, pk)));
		}

		public bool InitializeSftp()
		{
			// In Chilkat this starts the SFTP subsystem on the authenticated session. Here the
			// SftpClient is already open once authentication succeeds, so this only reports
			// whether it is connected.
			if (IsConnected) return true;
			LastErrorText = "Not authenticated";
			return false;
		}

		public void Disconnect()
		{
			if (client != null) { client.Disconnect(); client.Dispose(); client = null; }
			handles.Clear();
		}

		private string NewHandle(params string[] h)
		{
			string id = (++nextHandle).ToString("X8");
			handles[id] = h;
			return id;
		}

		public string OpenDir(string path)
		{
			string h = null;
			Run(() =>
			{
				if (!client.GetAttributes(path).IsDirectory) throw new IOException(path + " is not a directory");
				h = NewHandle(path);
			});
			return h;
		}

		public SFtpDir ReadDir(string handle)
		{
			SFtpDir d = null;
			Run(() =>
			{
				d = new SFtpDir();
				foreach (Renci.SshNet.Sftp.SftpFile f in client.ListDirectory(handles[handle][0]))
					if (f.Name != "." && f.Name != "..")
						d.files.Add(new SFtpFile { Filename = f.Name, IsDirectory = f.IsDirectory, Size32 = (int)f.Length, LastModifiedTime = f.LastWriteTime });
			});
			return d;
		}

		public bool CloseHandle(string handle) { return (handle != null && handles.Remove(handle)) || Fail("Unknown handle " + handle); }

		private bool Fail(string msg) { LastErrorText = msg; return false; }

		/// <summary>access: readOnly/writeOnly/readWrite; disposition: createTruncate, openExisting, ...</summary>
		public string OpenFile(string path, string access, string disposition)
		{
			// Chilkat's OpenFile opens the remote file on the server, and with createTruncate
			// creates or truncates it at once. Here nothing changes on the server: only
			// openExisting checks that the path exists, the access argument is stored but not
			// used, and the create choice takes effect only when UploadFile writes.
			string h = null;
			Run(() =>
			{
				if (disposition == "openExisting" && !client.Exists(path)) throw new FileNotFoundException("No such file: " + path);
				h = NewHandle(path, access, disposition);
			});
			return h;
		}

		public bool UploadFile(string handle, string localPath)
		{
			return Run(() =>
			{
				string[] h = handles[handle];
				using (FileStream fs = File.OpenRead(localPath))
					client.UploadFile(fs, h[0], h[2] == "createTruncate" || h[2] == "createAlways" || h[2] == "openOrCreate");
			});
		}

		public bool DownloadFile(string handle, string localPath)
		{
			return Run(() =>
			{
				using (FileStream fs = File.Create(localPath))
					client.DownloadFile(handles[handle][0], fs);
			});
		}

		public bool RenameFileOrDir(string from, string to) { return Run(() => client.RenameFile(from, to)); }
		public bool RemoveFile(string path) { return Run(() => client.DeleteFile(path)); }
		public bool CreateDir(string path) { return Run(() => client.CreateDirectory(path)); }
		public bool RemoveDir(string path) { return Run(() => client.DeleteDirectory(path)); }
	}

	/// <summary>A snapshot of a remote directory as read by SFtp.ReadDir.</summary>
	public class SFtpDir
	{
		internal readonly List<SFtpFile> files = new List<SFtpFile>();
		public int NumFilesAndDirs { get { return files.Count; } }
		public SFtpFile GetFileObject(int index) { return index >= 0 && index < files.Count ? files[index] : null; }
	}

	public class SFtpFile
	{
		public string Filename { get; internal set; }
		public bool IsDirectory { get; internal set; }
		public int Size32 { get; internal set; }
		public DateTime LastModifiedTime { get; internal set; }
	}

	/// <summary>A private key read from an OpenSSH key file.</summary>
	public class SshKey
	{
		private string keyText;
		public string Password { get; set; }
		public string LastErrorText { get; private set; } = "";

		/// <summary>Returns the file's text, null when it can't be read.</summary>
		public string LoadText(string path)
		{
			try { return File.ReadAllText(path); }
			catch (Exception e) { LastErrorText = e.Message; return null; }
		}

		public bool FromOpenSshPrivateKey(string text)
		{
			try { keyText = text; ToPrivateKeyFile(); return true; }
			catch (Exception e) { LastErrorText = e.Message; keyText = null; return false; }
		}

		internal Renci.SshNet.PrivateKeyFile ToPrivateKeyFile()
		{
			MemoryStream ms = new MemoryStream(System.Text.Encoding.ASCII.GetBytes(keyText ?? ""));
			return string.IsNullOrEmpty(Password) ? new Renci.SshNet.PrivateKeyFile(ms) : new Renci.SshNet.PrivateKeyFile(ms, Password);
		}
	}
}
