/*
 * Wraps one remote file-transfer session that uses plain FTP through a Chilkat Ftp2 object, or
 * SFTP once set_UseSSH(true) has created a Chilkat SFtp object. Each public method checks whether
 * sftp is null and calls the matching library method. A false or null result from the library
 * becomes an exception carrying the library's last error text. PutFile and GetFile can run on a
 * background thread kept in ftp_thread; ThreadProc re-enters them synchronously and then reports
 * the outcome to the web entry point, while the other methods refuse to start until that thread
 * stops running. In SFTP mode, file queries read from a directory listing cached by
 * ChangeRemoteDir.
 */
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;
using com.obrivia.ids;

namespace com.obrivia
{
	public class IDFTP
	{
		internal IWebEntryPoint MainFrm;
		/// <summary>
		/// Created in the constructor and kept in SFTP mode too, so turning SSH off falls back to
		/// this same object and its settings.
		/// </summary>
		private Chilkat.Ftp2 ftp;
		/// <summary>
		/// Null means FTP mode; a non-null value sends every operation through SFTP.
		/// </summary>
		private Chilkat.SFtp sftp;
		/// <summary>
		/// Snapshot of one remote directory taken by ChangeRemoteDir; file indexes in the query
		/// methods refer to positions in it, and it is not re-read until ChangeRemoteDir runs
		/// again.
		/// </summary>
		private Chilkat.SFtpDir sftpCurrDir;
		/// <summary>
		/// When non-empty in SFTP mode, Connect loads it as a private key file and authenticates
		/// with the key instead of the password.
		/// </summary>
		public string sshKey;
		/// <summary>
		/// Keeps the last background transfer thread even after it ends, so the guards inspect its
		/// ThreadState rather than testing for null.
		/// </summary>
		private Thread ftp_thread;

		public IDFTP(IWebEntryPoint w)
		{
			MainFrm = w;
			this.ftp = new Chilkat.Ftp2();
			this.ftp.UnlockComponent("FTP_UNLOCK_CODE_PLACEHOLDER");
		}

		/// <summary>
		/// Returns whichever library object is active, so callers can reach settings this wrapper
		/// does not expose.
		/// </summary>
		public object GetNative()
		{
			if (this.sftp == null)
				return this.ftp;
			return this.sftp;
		}
		private string GetLastFtpErrorText()
		{
			if (this.sftp == null)
				return this.ftp.LastErrorText;
			return this.sftp.LastErrorText;
		}
		private Chilkat.SFtpFile GetSFtpFile(int Index)
		{
			// If no listing is cached yet, the current remote directory "." is read first.
			if (this.sftpCurrDir == null)
				this.ChangeRemoteDir(new IDVariant("."));
			Chilkat.SFtpFile file = this.sftpCurrDir.GetFileObject(Index);
			if (file == null)
				throw new Exception("Can't locate file (Index = " + Index + "): " + this.GetLastFtpErrorText());
			return file;
		}
		private void PendingAsyncOperation()
		{
			// The CurrentThread test lets ThreadProc, which runs on ftp_thread itself, call
			// GetFile or PutFile synchronously without tripping this guard.
			if (this.ftp_thread != null && this.ftp_thread != Thread.CurrentThread && this.ftp_thread.ThreadState == System.Threading.ThreadState.Running)
				throw new Exception("Another async operation is pending");
		}
		public bool PassiveMode()
		{
			if (this.sftp != null)
				throw new Exception("PassiveMode not supported for SFTP");
			PendingAsyncOperation();
			return this.ftp.Passive;
		}
		public void set_PassiveMode(bool mode)
		{
			if (this.sftp != null)
				throw new Exception("PassiveMode not supported for SFTP");
			PendingAsyncOperation();
			this.ftp.Passive = mode;
		}
		public bool IsConnected()
		{
			// A running background transfer counts as connected, so Connect and set_UseSSH refuse
			// while it runs.
			if (this.ftp_thread != null && this.ftp_thread.ThreadState == System.Threading.ThreadState.Running)
				return true;
			if (this.sftp == null)
				return this.ftp.IsConnected;
			return this.sftp.IsConnected;
		}
		public void Connect(IDVariant Host, IDVariant Username, IDVariant Password, IDVariant Timeout)
		{
			// -1 means no port was given and the protocol default applies.
			this.Connect(Host, Username, Password, Timeout, new IDVariant(-1L));
		}
		public void Connect(IDVariant Host, IDVariant Username, IDVariant Password, IDVariant Timeout, IDVariant Port)
		{
			PendingAsyncOperation();
			if (IsConnected())
				throw new Exception("Connection already established");

			int nPort = Port.intValue();
			if (this.sftp != null)
			{
				// SFTP falls back to port 22 when no port was given.
				if (nPort == -1)
					nPort = 22;
				// SFTP takes milliseconds, so a Timeout of 30 becomes 30000; the FTP branch passes
				// the seconds value unchanged.
				this.sftp.ConnectTimeoutMs = Timeout.intValue() * 1000;
				if (!sftp.Connect(Host.stringValue(), nPort))
					throw new Exception("SFTP connect error: " + GetLastFtpErrorText());

				if (this.sshKey != null && this.sshKey.Length > 0)
				{
					Chilkat.SshKey key = new Chilkat.SshKey();
					// LoadText reads the key file's text; a null result means the file could not
					// be read.
					String keyText = key.LoadText(this.sshKey);
					if (keyText == null)
						throw new Exception("LoadText error: " + GetLastFtpErrorText());
					// A non-empty Password is used here as the key's passphrase, and password
					// authentication is then skipped.
					if (Password.stringValue().Length > 0)
						key.Password = Password.stringValue();
					if (!key.FromOpenSshPrivateKey(keyText))
						throw new Exception("FromOpenSshPrivateKey error: " + GetLastFtpErrorText());
					
					if (!sftp.AuthenticatePk(Username.stringValue(), key))
						throw new Exception("AuthenticatePk error: " + GetLastFtpErrorText());
				}
				else if (!sftp.AuthenticatePw(Username.stringValue(), Password.stringValue()))
					throw new Exception("AuthenticatePw error: " + GetLastFtpErrorText());

				// The SFTP subsystem must be initialized after authentication and before any file
				// or directory call.
				if (!sftp.InitializeSftp())
					throw new Exception("InitializeSftp error: " + GetLastFtpErrorText());
			}
			else
			{
				this.ftp.Hostname = Host.stringValue();
				this.ftp.Username = Username.stringValue();
				this.ftp.Password = Password.stringValue();
				this.ftp.ConnectTimeout = Timeout.intValue();
				
				// With -1 the Port property is left as it was.
				if (nPort != -1)
					this.ftp.Port = nPort;
				if (!this.ftp.Connect())
					throw new Exception("FTP connect error: " + GetLastFtpErrorText());
			}
		}
		public void Disconnect()
		{
			PendingAsyncOperation();
			if (this.sftp != null)
			{
				this.sftp.Disconnect();
				return;
			}
			if (!this.ftp.Disconnect())
				throw new Exception("FTP disconnect error: " + GetLastFtpErrorText());
		}
		public IDVariant GetNumFiles()
		{
			PendingAsyncOperation();
			if (this.sftp != null)
			{
				if (this.sftpCurrDir == null)
					this.ChangeRemoteDir(new IDVariant("."));
				// The count comes from the cached listing, not from a fresh read of the server.
				return new IDVariant((long)this.sftpCurrDir.NumFilesAndDirs);
			}
			return new IDVariant((long)this.ftp.NumFilesAndDirs);
		}
		public bool GetIsDirectory(IDVariant Fileindex)
		{
			PendingAsyncOperation();
			if (this.sftp != null)
				return GetSFtpFile(Fileindex.intValue()).IsDirectory;
			return this.ftp.GetIsDirectory(Fileindex.intValue());
		}
		public IDVariant GetFileName(IDVariant Fileindex)
		{
			PendingAsyncOperation();
			if (this.sftp != null)
				return new IDVariant(GetSFtpFile(Fileindex.intValue()).Filename);
			return new IDVariant(this.ftp.GetFilename(Fileindex.intValue()));
		}
		public IDVariant GetFileSize(IDVariant Fileindex)
		{
			PendingAsyncOperation();
			// Size32 is widened to long so both branches return the same variant type.
			if (this.sftp != null)
				return new IDVariant((long)GetSFtpFile(Fileindex.intValue()).Size32);
			return new IDVariant((long)this.ftp.GetSize(Fileindex.intValue()));
		}
		public IDVariant GetFileDateTime(IDVariant Fileindex)
		{
			PendingAsyncOperation();
			if (this.sftp != null)
				return new IDVariant(GetSFtpFile(Fileindex.intValue()).LastModifiedTime);
			return new IDVariant(this.ftp.GetLastModifiedTime(Fileindex.intValue()));
		}
		public bool RenameRemoteFile(IDVariant OldFilename, IDVariant NewFilename)
		{
			PendingAsyncOperation();
			bool ret;
			if (this.sftp != null)
				ret = this.sftp.RenameFileOrDir(OldFilename.stringValue(), NewFilename.stringValue());
			else
				ret = this.ftp.RenameRemoteFile(OldFilename.stringValue(), NewFilename.stringValue());
			if (ret)
				return true;
			throw new Exception("FTP rename file error: " + GetLastFtpErrorText());
		}
		/// <summary>
		/// The MainFrm parameter hides the field of the same name, and only the parameter is passed
		/// on to the background thread.
		/// </summary>
		public void PutFile(IWebEntryPoint MainFrm, IDVariant LocalFilePath, IDVariant RemoteFilePath, bool Async)
		{
			PendingAsyncOperation();
			if (RemoteFilePath.stringValue().Length == 0)
			{
				// Takes the name after the last separator of either kind, e.g. "C:\data\a.txt"
				// gives index 7 and remote name "a.txt".
				int nIndex = Math.Max(LocalFilePath.stringValue().LastIndexOf('/'), LocalFilePath.stringValue().LastIndexOf('\\'));
				if (nIndex != -1)
					RemoteFilePath = new IDVariant(LocalFilePath.stringValue().Substring(nIndex + 1));
				else
					RemoteFilePath = new IDVariant(LocalFilePath);
			}
			// Copies of both paths go to the thread and the method returns at once; a transfer
			// failure then surfaces only through ThreadProc's logging and notification, not as an
			// exception here.
			if (Async)
			{
				this.ftp_thread = new Thread(new ParameterizedThreadStart(IDFTP.ThreadProc));
				ThData data = new ThData(MainFrm, this, "PUT", new IDVariant(RemoteFilePath), new IDVariant(LocalFilePath));
				this.ftp_thread.Start(data);
				return;
			}

			if (this.sftp != null)
			{
				// createTruncate creates the remote file or empties an existing one before the
				// upload.
				string handle = this.sftp.OpenFile(RemoteFilePath.stringValue(), "readWrite", "createTruncate");
				if (handle == null)
					throw new Exception("SFTP OpenFile error: " + GetLastFtpErrorText());
				if (!this.sftp.UploadFile(handle, LocalFilePath.stringValue()))
					throw new Exception("SFTP UploadFile error: " + GetLastFtpErrorText());
				if (!this.sftp.CloseHandle(handle))
					throw new Exception("SFTP CloseHandle error: " + GetLastFtpErrorText());
			}
			else
			{
				if (!this.ftp.PutFile(LocalFilePath.stringValue(), RemoteFilePath.stringValue()))
					throw new Exception("FTP PutFile error: " + GetLastFtpErrorText());
			}
		}
		public void GetFile(IWebEntryPoint MainFrm, IDVariant RemoteFilePath, IDVariant LocalFilePath, bool Async)
		{
			PendingAsyncOperation();
			if (LocalFilePath.stringValue().Length == 0)
			{
				// With no local path, the file lands under the entry point's real path, e.g.
				// remote "pub/x.csv" becomes getRealPath() + "\x.csv".
				int nIndex = Math.Max(RemoteFilePath.stringValue().LastIndexOf('/'), RemoteFilePath.stringValue().LastIndexOf('\\'));
				if (nIndex != -1)
					LocalFilePath = new IDVariant(MainFrm.getRealPath() + "\\" + RemoteFilePath.stringValue().Substring(nIndex + 1));
				else
					LocalFilePath = new IDVariant(MainFrm.getRealPath() + "\\" + RemoteFilePath.stringValue());
			}
			if (Async)
			{
				this.ftp_thread = new Thread(new ParameterizedThreadStart(IDFTP.ThreadProc));
				ThData data = new ThData(MainFrm, this, "GET", new IDVariant(RemoteFilePath), new IDVariant(LocalFilePath));
				this.ftp_thread.Start(data);
				return;
			}

			if (this.sftp != null)
			{
				// openExisting makes the open fail when the remote file is absent.
				string handle = this.sftp.OpenFile(RemoteFilePath.stringValue(), "readOnly", "openExisting");
				if (handle == null)
					throw new Exception("SFTP OpenFile error: " + GetLastFtpErrorText());
				if (!this.sftp.DownloadFile(handle, LocalFilePath.stringValue()))
					throw new Exception("SFTP DownloadFile error: " + GetLastFtpErrorText());
				if (!this.sftp.CloseHandle(handle))
					throw new Exception("SFTP CloseHandle error: " + GetLastFtpErrorText());
			}
			else
			{
				if (!this.ftp.GetFile(RemoteFilePath.stringValue(), LocalFilePath.stringValue()))
					throw new Exception("FTP GetFile error: " + GetLastFtpErrorText());
			}
		}
		public void SetTransferType(IDVariant Type)
		{
			if (this.sftp != null)
				throw new Exception("SetTransferType not supported for SFTP.");
			PendingAsyncOperation();
			// 0 selects ASCII; any other value selects binary.
			if (Type.intValue() == 0)
			{
				if (!this.ftp.SetTypeAscii())
					throw new Exception("FTP SetTransferType error: " + GetLastFtpErrorText());
			}
			else
			{
				if (!this.ftp.SetTypeBinary())
					throw new Exception("FTP SetTransferType error: " + GetLastFtpErrorText());
			}
		}
		public void DeleteRemoteFile(IDVariant Filename)
		{
			PendingAsyncOperation();
			if (this.sftp != null)
			{
				if (!this.sftp.RemoveFile(Filename.stringValue()))
					throw new Exception("SFTP RemoveFile error: " + GetLastFtpErrorText());
			}
			else
			{
				if (!this.ftp.DeleteRemoteFile(Filename.stringValue()))
					throw new Exception("FTP DeleteRemoteFile error: " + GetLastFtpErrorText());
			}
		}
		public void ChangeRemoteDir(IDVariant RemoteDir)
		{
			PendingAsyncOperation();
			if (this.sftp != null)
			{
				string handle = this.sftp.OpenDir(RemoteDir.stringValue());
				if (handle == null)
					throw new Exception("SFTP OpenDir error: " + GetLastFtpErrorText());
				// The cache is overwritten before the null check, so a failed read leaves it null
				// and the next file query reads "." again.
				this.sftpCurrDir = this.sftp.ReadDir(handle);
				if (this.sftpCurrDir == null)
					throw new Exception("SFTP ReadDir error: " + GetLastFtpErrorText());
				// The handle is closed only after the listing has been read into memory.
				if (!this.sftp.CloseHandle(handle))
					throw new Exception("SFTP CloseHandle error: " + GetLastFtpErrorText());
			}
			else
			{
				if (!ftp.ChangeRemoteDir(RemoteDir.stringValue()))
					throw new Exception("FTP ChangeRemoteDir error: " + GetLastFtpErrorText());
			}
		}
		public IDVariant SendCommand(IDVariant Cmd)
		{
			if (this.sftp != null)
				throw new Exception("SendCommand not supported for SFTP.");
			PendingAsyncOperation();
			// Returns the server's reply text for a raw FTP command.
			return new IDVariant(ftp.SendCommand(Cmd.stringValue()));
		}
		public void CreateRemoteDir(IDVariant Dirname)
		{
			PendingAsyncOperation();
			if (this.sftp != null)
			{
				if (!this.sftp.CreateDir(Dirname.stringValue()))
					throw new Exception("SFTP CreateDir error: " + GetLastFtpErrorText());
			}
			else
			{
				if (!this.ftp.CreateRemoteDir(Dirname.stringValue()))
					throw new Exception("FTP CreateRemoteDir error: " + GetLastFtpErrorText());
			}
		}
		public void RemoveRemoteDir(IDVariant Dirname)
		{
			PendingAsyncOperation();
			if (this.sftp != null)
			{
				if (!this.sftp.RemoveDir(Dirname.stringValue()))
					throw new Exception("SFTP RemoveDir error: " + GetLastFtpErrorText());
			}
			else
			{
				if (!this.ftp.RemoveRemoteDir(Dirname.stringValue()))
					throw new Exception("FTP RemoveRemoteDir error: " + GetLastFtpErrorText());
			}
		}

		public bool UseSSH()
		{
			return this.sftp != null;
		}
		public void set_UseSSH(bool use)
		{
			// Switching modes is allowed only while disconnected; asking for the mode already in
			// use does nothing.
			if (use && this.sftp == null)
			{
				if (IsConnected())
					throw new Exception("Can't change SFTP mode while connected");
				this.sftp = new Chilkat.SFtp();
				this.sftp.UnlockComponent("SSH_UNLOCK_CODE_PLACEHOLDER");
			}
			else if (!use && this.sftp != null)
			{
				if (IsConnected())
					throw new Exception("Can't change SFTP mode while connected");
				// Disconnects and drops the SFTP object so every later call routes to ftp again.
				this.sftp.Disconnect();
				this.sftp = null;
			}
		}

		/// <summary>
		/// Carries everything a background transfer needs from PutFile or GetFile to ThreadProc.
		/// </summary>
		public class ThData
		{
			public IWebEntryPoint MainFrm;
			public IDFTP Ftp;
			public string Operation;
			public IDVariant RemoteFilePath;
			public IDVariant LocalFilePath;

			public ThData(IWebEntryPoint w, IDFTP ftp, string op, IDVariant remote, IDVariant local)
			{
				MainFrm = w;
				Ftp = ftp;
				Operation = op;
				RemoteFilePath = remote;
				LocalFilePath = local;
			}
		}

		/// <summary>
		/// Runs on ftp_thread, performs the transfer synchronously, and never lets an exception
		/// escape the thread.
		/// </summary>
		public static void ThreadProc(Object obj)
		{
			ThData data = (ThData)obj;
			bool success = false;
			try
			{
				// Operation is "GET" or "PUT", as set by GetFile and PutFile.
				if (data.Operation.Equals("GET"))
					data.Ftp.GetFile(data.MainFrm, data.RemoteFilePath, data.LocalFilePath, false);
				else if (data.Operation.Equals("PUT"))
					data.Ftp.PutFile(data.MainFrm, data.LocalFilePath, data.RemoteFilePath, false);
				success = true;
			}
			catch (Exception e)
			{
				// Failures are recorded through the entry point's DTT engine when one exists;
				// otherwise they are dropped, and the notification below still follows.
				DTTEngine dttEngine = data.MainFrm.getDTTObj();
				if (dttEngine != null)
				{
					dttEngine.AddException("", "IDFTP.ThreadProc", "Unable to complete an async operation", e);
					dttEngine.AddParameter("", "", "Operation", (object)data.Operation);
					dttEngine.AddParameter("", "", "RemoteFilePath", (object)data.RemoteFilePath);
					dttEngine.AddParameter("", "", "LocalFilePath", (object)data.LocalFilePath);
				}
			}
			// Only a WebEntryPoint receives the completion callback, which carries the operation
			// name, the local file's name and its size.
			if (data.MainFrm is WebEntryPoint)
			{
				string filename;
				// The reported name comes from the local path for both GET and PUT, e.g.
				// "C:\in\a.txt" gives "a.txt".
				int nIndex = Math.Max(data.LocalFilePath.stringValue().LastIndexOf('/'), data.LocalFilePath.stringValue().LastIndexOf('\\'));
				if (nIndex != -1)
					filename = data.LocalFilePath.stringValue().Substring(nIndex + 1);
				else
					filename = data.LocalFilePath.stringValue();

				// -1 reports a failed transfer, and also a local file whose length can't be read
				// after success.
				long size = -1;
				if (success)
				{
					try
					{
						size = new FileInfo(data.LocalFilePath.stringValue()).Length;
					}
					catch (Exception)
					{
						size = -1;
					}
				}
				((WebEntryPoint)data.MainFrm).OnFileUploaded(new IDVariant(data.Operation), new IDVariant(filename), new IDVariant(size), new IDVariant(), data.LocalFilePath, null, null, new IDVariant());  
			}
		}
	}
}
