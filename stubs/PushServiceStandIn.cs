// Stands in for the push-notification services that IDNotification (idnotification.cs) talks to:
// Apple's APNs binary gateway (TLS on its own port), Firebase/GCM (fcm/send), Windows WNS (the
// access-token endpoint and the channel URIs) and Chrome GCM with Google's OAuth token endpoint.
// It listens on 127.0.0.1 only, answers as those services answer a good request, and records what
// it got; point IDNotification at it with its settings (IDNotification.FcmUrl = Url + "fcm/send", ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace stubs
{
	public class PushServiceStandIn : IDisposable
	{
		/// <summary>One request as received: which service, its path, headers and body.</summary>
		public class Request
		{
			public string Service, Path, Headers, Body, DeviceToken;
		}

		private readonly HttpListener http = new HttpListener();
		private TcpListener apns;
		private X509Certificate2 apnsCert;
		private readonly List<Request> requests = new List<Request>();
		private volatile bool stopping;

		/// <summary>The base URL of the HTTP services, e.g. http://127.0.0.1:8790/.</summary>
		public string Url { get; private set; }
		public int ApnsPort { get; private set; }

		/// <summary>Starts the HTTP services on port (0: a free one).</summary>
		public PushServiceStandIn(int port = 0)
		{
			if (port == 0)
			{
				TcpListener t = new TcpListener(IPAddress.Loopback, 0);
				t.Start(); port = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop();
			}
			Url = "http://127.0.0.1:" + port + "/";
			http.Prefixes.Add(Url);
			http.Start();
			new Thread(ServeHttp) { IsBackground = true }.Start();
		}

		/// <summary>Also answers as the APNs gateway, with TLS under the given server certificate (PKCS#12).</summary>
		public void StartApns(string pfxPath, string pfxPassword, int port = 0)
		{
			apnsCert = new X509Certificate2(pfxPath, pfxPassword);
			apns = new TcpListener(IPAddress.Loopback, port);
			apns.Start();
			ApnsPort = ((IPEndPoint)apns.LocalEndpoint).Port;
			new Thread(ServeApns) { IsBackground = true }.Start();
		}

		/// <summary>A copy of what has been received so far.</summary>
		public List<Request> Requests { get { lock (requests) return new List<Request>(requests); } }

		private void Record(Request r) { lock (requests) requests.Add(r); }

		private void ServeHttp()
		{
			while (!stopping)
			{
				HttpListenerContext ctx;
				try { ctx = http.GetContext(); }
				catch (Exception) { return; }
				try
				{
					string body;
					using (StreamReader sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = sr.ReadToEnd();
					StringBuilder headers = new StringBuilder();
					foreach (string k in ctx.Request.Headers.AllKeys) headers.Append(k).Append(": ").Append(ctx.Request.Headers[k]).Append('\n');
					string path = ctx.Request.Url.AbsolutePath;
					Request r = new Request { Path = path, Headers = headers.ToString(), Body = body };
					string reply = "", type = "application/json";
					if (path.EndsWith("/fcm/send"))
					{
						r.Service = "FCM";
						reply = "{\"multicast_id\":1,\"success\":1,\"failure\":0,\"canonical_ids\":0,\"results\":[{\"message_id\":\"0:" + DateTime.UtcNow.Ticks + "\"}]}";
					}
					else if (path.EndsWith("/accesstoken.srf"))
					{
						r.Service = "WNS-TOKEN";
						reply = "{\"token_type\":\"bearer\",\"access_token\":\"standin-wns-token\",\"expires_in\":86400}";
					}
					else if (path.Contains("/gcm_for_chrome/"))
						r.Service = "CHROME";
					else if (path.EndsWith("/oauth2/token"))
					{
						r.Service = "GOOGLE-TOKEN";
						reply = "{\"access_token\":\"standin-google-token\",\"token_type\":\"Bearer\",\"expires_in\":3600}";
					}
					else
					{
						// Any other path is a WNS channel URI.
						r.Service = "WNS";
						type = "text/plain";
						ctx.Response.AddHeader("X-WNS-Status", "received");
					}
					Record(r);
					byte[] b = Encoding.UTF8.GetBytes(reply);
					ctx.Response.ContentType = type;
					ctx.Response.ContentLength64 = b.Length;
					ctx.Response.OutputStream.Write(b, 0, b.Length);
					ctx.Response.Close();
				}
				catch (Exception) { try { ctx.Response.Abort(); } catch (Exception) { } }
			}
		}

		private void ServeApns()
		{
			while (!stopping)
			{
				TcpClient c;
				try { c = apns.AcceptTcpClient(); }
				catch (Exception) { return; }
				new Thread(() => ApnsClient(c)) { IsBackground = true }.Start();
			}
		}

		private static byte[] ReadExactly(Stream s, int n)
		{
			byte[] b = new byte[n];
			for (int off = 0; off < n;)
			{
				int r = s.Read(b, off, n - off);
				if (r <= 0) return null;
				off += r;
			}
			return b;
		}

		/// <summary>Reads enhanced-format frames: 1, id(4), expiry(4), token length(2), token, payload length(2), payload.</summary>
		private void ApnsClient(TcpClient c)
		{
			using (c)
			using (SslStream ssl = new SslStream(c.GetStream(), false, (o, cert, chain, err) => true))
			{
				try
				{
					ssl.AuthenticateAsServer(apnsCert, true, System.Security.Authentication.SslProtocols.Tls12, false);
					while (true)
					{
						byte[] head = ReadExactly(ssl, 11);
						if (head == null || head[0] != 1) return;
						byte[] token = ReadExactly(ssl, (head[9] << 8) | head[10]);
						byte[] plen = ReadExactly(ssl, 2);
						byte[] payload = ReadExactly(ssl, (plen[0] << 8) | plen[1]);
						Record(new Request
						{
							Service = "APNS",
							Path = "",
							Headers = ssl.RemoteCertificate != null ? "Client-Certificate: " + ssl.RemoteCertificate.Subject + "\n" : "",
							DeviceToken = BitConverter.ToString(token).Replace("-", "").ToLowerInvariant(),
							Body = Encoding.UTF8.GetString(payload)
						});
					}
				}
				catch (Exception) { }
			}
		}

		public void Dispose()
		{
			stopping = true;
			try { http.Stop(); http.Close(); } catch (Exception) { }
			if (apns != null) apns.Stop();
		}
	}
}
