// Stands in for the OpenOffice/LibreOffice UNO .NET bridge (cli_uno: uno.util.Bootstrap, uno.Any and
// the unoidl.com.sun.star interfaces) as called by FileMangler.OORtfToPdf: load a document hidden and
// store it to a URL through an export filter. The conversion is handed on to LibreOffice itself,
// `soffice --headless --convert-to pdf:FILTER` (Debian's libreoffice-writer/-calc), run per document.
using System;
using System.Diagnostics;
using System.IO;

namespace uno
{
	/// <summary>A value in a PropertyValue.</summary>
	public struct Any
	{
		public object Value { get; }
		public Any(object value) { Value = value; }
		public override string ToString() { return Value == null ? "" : Value.ToString(); }
	}
}

namespace uno.util
{
	public static class Bootstrap
	{
		/// <summary>Finds the office program: $SOFFICE, else soffice/libreoffice on the PATH.</summary>
		public static unoidl.com.sun.star.uno.XComponentContext bootstrap()
		{
			string exe = Environment.GetEnvironmentVariable("SOFFICE");
			if (string.IsNullOrEmpty(exe))
			{
				foreach (string name in new[] { "soffice", "libreoffice" })
					foreach (string dir in (Environment.GetEnvironmentVariable("PATH") ?? "").Split(Path.PathSeparator))
						if (dir.Length > 0 && File.Exists(Path.Combine(dir, name)))
						{
							exe = Path.Combine(dir, name);
							goto found;
						}
				throw new unoidl.com.sun.star.uno.Exception("office program (soffice) not found");
			}
		found:
			return new unoidl.com.sun.star.uno.OfficeContext(exe);
		}
	}
}

namespace unoidl.com.sun.star.uno
{
	public class Exception : System.Exception
	{
		public Exception(string msg) : base(msg) { }
	}

	public interface XComponentContext
	{
		object getServiceManager();
	}

	/// <summary>The context of one office program; its service manager makes the desktop (the loader).</summary>
	internal class OfficeContext : XComponentContext, unoidl.com.sun.star.lang.XMultiServiceFactory
	{
		internal readonly string Exe;
		internal OfficeContext(string exe) { Exe = exe; }
		public object getServiceManager() { return this; }
		public object createInstance(string service)
		{
			if (service == "com.sun.star.frame.Desktop")
				return new unoidl.com.sun.star.frame.Desktop(this);
			throw new Exception("service not available: " + service);
		}
	}
}

namespace unoidl.com.sun.star.lang
{
	public interface XMultiServiceFactory
	{
		object createInstance(string service);
	}

	public interface XComponent
	{
		void dispose();
	}
}

namespace unoidl.com.sun.star.beans
{
	public class PropertyValue
	{
		public string Name;
		public global::uno.Any Value;
	}
}

namespace unoidl.com.sun.star.frame
{
	public interface XComponentLoader
	{
		unoidl.com.sun.star.lang.XComponent loadComponentFromURL(string url, string target, int flags, unoidl.com.sun.star.beans.PropertyValue[] args);
	}

	public interface XStorable
	{
		void storeToURL(string url, unoidl.com.sun.star.beans.PropertyValue[] args);
	}

	internal class Desktop : XComponentLoader
	{
		private readonly unoidl.com.sun.star.uno.OfficeContext ctx;
		internal Desktop(unoidl.com.sun.star.uno.OfficeContext c) { ctx = c; }

		public unoidl.com.sun.star.lang.XComponent loadComponentFromURL(string url, string target, int flags, unoidl.com.sun.star.beans.PropertyValue[] args)
		{
			string path = Document.UrlToPath(url);
			if (!File.Exists(path))
				throw new unoidl.com.sun.star.uno.Exception("URL seems to be an unsupported one: " + url);
			return new Document(ctx, path);
		}
	}

	/// <summary>A loaded document: the file it was loaded from, converted when stored.</summary>
	internal class Document : unoidl.com.sun.star.lang.XComponent, XStorable
	{
		private readonly unoidl.com.sun.star.uno.OfficeContext ctx;
		private string path;
		internal Document(unoidl.com.sun.star.uno.OfficeContext c, string p) { ctx = c; path = p; }

		internal static string UrlToPath(string url)
		{
			if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
			{
				string p = Uri.UnescapeDataString(url.Substring(5)).TrimStart('/');
				// "file:///c:/x" is a drive path, "file:///tmp/x" an absolute Unix path.
				return (p.Length > 1 && p[1] == ':') ? p : "/" + p;
			}
			return url;
		}

		public void storeToURL(string url, unoidl.com.sun.star.beans.PropertyValue[] args)
		{
			if (path == null) throw new unoidl.com.sun.star.uno.Exception("document disposed");
			string filter = null;
			if (args != null)
				foreach (unoidl.com.sun.star.beans.PropertyValue p in args)
					if (p != null && p.Name == "FilterName") filter = p.Value.ToString();
			string target = UrlToPath(url);
			string ext = Path.GetExtension(target).TrimStart('.');
			if (ext.Length == 0) ext = "pdf";
			string outDir = Path.Combine(Path.GetTempPath(), "unoconv-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(outDir);
			try
			{
				ProcessStartInfo psi = new ProcessStartInfo(ctx.Exe);
				// A private profile lets several conversions run side by side.
				psi.Arguments = "-env:UserInstallation=file://" + outDir + "/profile --headless --norestore --convert-to \""
					+ ext + (string.IsNullOrEmpty(filter) ? "" : ":" + filter) + "\" --outdir \"" + outDir + "\" \"" + path + "\"";
				psi.UseShellExecute = false;
				psi.RedirectStandardOutput = true;
				psi.RedirectStandardError = true;
				using (Process pr = Process.Start(psi))
				{
					string err = pr.StandardError.ReadToEnd() + pr.StandardOutput.ReadToEnd();
					if (!pr.WaitForExit(300000))
					{
						pr.Kill();
						throw new unoidl.com.sun.star.uno.Exception("conversion timed out");
					}
					string produced = Path.Combine(outDir, Path.GetFileNameWithoutExtension(path) + "." + ext);
					if (!File.Exists(produced))
						throw new unoidl.com.sun.star.uno.Exception("conversion failed: " + err.Trim());
					if (File.Exists(target)) File.Delete(target);
					File.Move(produced, target);
				}
			}
			finally
			{
				try { Directory.Delete(outDir, true); } catch (IOException) { }
			}
		}

		public void dispose() { path = null; }
	}
}
