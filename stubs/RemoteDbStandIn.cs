// Stands in for the remote-database SOAP web service that IDConnection.SetRemote reaches through its
// client src.RDBWS.Service (document/literal, namespace http://tempuri.org/, one database connection
// per session cookie). It listens on 127.0.0.1 and runs what it receives on a database of this
// machine: the caller hands it how to decrypt the SQL and credentials (the client encrypts them with
// SimpleCrypter) and how to open a connection (e.g. Npgsql on the local PostgreSQL).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace stubs
{
	public class RemoteDbStandIn : IDisposable
	{
		public delegate DbConnection Connector(string connString, string userName, string password, int dbType);
		private const string NS = "http://tempuri.org/";

		private readonly HttpListener http = new HttpListener();
		private readonly Func<string, string> decrypt;
		private readonly Connector connect;
		private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
		private readonly Dictionary<string, XmlSerializer[]> serializers = new Dictionary<string, XmlSerializer[]>();
		private readonly List<string> calls = new List<string>();
		private volatile bool stopping;

		/// <summary>The service URL to hand to IDConnection.SetRemote.</summary>
		public string Url { get; private set; }
		/// <summary>Each call received: the method and, for SQL calls, the decrypted SQL.</summary>
		public List<string> Calls { get { lock (calls) return new List<string>(calls); } }

		public RemoteDbStandIn(Func<string, string> decrypt, Connector connect, int port = 0)
		{
			this.decrypt = decrypt;
			this.connect = connect;
			if (port == 0)
			{
				System.Net.Sockets.TcpListener t = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
				t.Start(); port = ((IPEndPoint)t.LocalEndpoint).Port; t.Stop();
			}
			Url = "http://127.0.0.1:" + port + "/RDBWS/Service.asmx";
			http.Prefixes.Add("http://127.0.0.1:" + port + "/");
			http.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		private class RecordSet
		{
			internal DbDataAdapter adapter;
			internal DbCommandBuilder builder;
			internal object[] parameters;
		}

		/// <summary>The state of one client: its connection, transaction and open record sets.</summary>
		private class Session
		{
			internal RemoteDbStandIn owner;
			internal DbConnection con;
			internal DbTransaction tx;
			internal readonly Dictionary<Guid, RecordSet> rs = new Dictionary<Guid, RecordSet>();

			private string Sql(string enc)
			{
				string sql = owner.decrypt(enc);
				if (sql == null) throw new InvalidOperationException("SQL not encrypted with the service's password");
				lock (owner.calls) owner.calls.Add(sql);
				return sql;
			}
			private DbConnection Con()
			{
				if (con == null) throw new InvalidOperationException("Connection not initialised (call Init)");
				return con;
			}
			private DbCommand Cmd(string sql, int timeout)
			{
				DbCommand c = Con().CreateCommand();
				c.CommandText = sql;
				c.Transaction = tx;
				if (timeout > 0) c.CommandTimeout = timeout;
				return c;
			}
			private DataSet Fill(DbDataAdapter da, int maxRows)
			{
				DataSet ds = new DataSet();
				if (maxRows > 0) da.Fill(ds, 0, maxRows, "Table"); else da.Fill(ds, "Table");
				return ds;
			}

			public void Init(string ConnString, string UserName, string Password, int DBType)
			{
				Close();
				con = owner.connect(owner.decrypt(ConnString), owner.decrypt(UserName), owner.decrypt(Password), DBType);
				if (con.State != ConnectionState.Open) con.Open();
			}
			public void BeginTrans() { tx = Con().BeginTransaction(); }
			public void CommitTrans() { if (tx != null) tx.Commit(); tx = null; }
			public void RollbackTrans() { if (tx != null) tx.Rollback(); tx = null; }
			public void Close()
			{
				if (tx != null) { tx.Rollback(); tx = null; }
				rs.Clear();
				if (con != null) { con.Close(); con = null; }
			}
			public int Execute(string SQL, int CommandTimeout, int MaxRows)
			{
				using (DbCommand c = Cmd(Sql(SQL), CommandTimeout)) return c.ExecuteNonQuery();
			}
			public DataSet OpenRS(string SQL, int MaxRows)
			{
				DbDataAdapter da = DbProviderFactories.GetFactory(Con()).CreateDataAdapter();
				da.SelectCommand = Cmd(Sql(SQL), 0);
				return Fill(da, MaxRows);
			}
			/// <summary>Runs a query whose '?' markers (outside quotes) take Params in order; the set stays open for AcceptChangesRS.</summary>
			public DataSet ExecuteRS(Guid RSGuid, object[] Params, string SQL, int MaxRows)
			{
				string sql = Sql(SQL);
				StringBuilder sb = new StringBuilder();
				bool quoted = false; int n = 0;
				foreach (char ch in sql)
				{
					if (ch == '\'') quoted = !quoted;
					if (ch == '?' && !quoted) sb.Append("@P").Append(++n); else sb.Append(ch);
				}
				DbProviderFactory f = DbProviderFactories.GetFactory(Con());
				RecordSet r = new RecordSet { adapter = f.CreateDataAdapter(), builder = f.CreateCommandBuilder(), parameters = Params };
				r.adapter.SelectCommand = Cmd(sb.ToString(), 0);
				for (int i = 0; Params != null && i < Params.Length; i++)
				{
					DbParameter p = r.adapter.SelectCommand.CreateParameter();
					p.ParameterName = "@P" + (i + 1);
					p.Value = Params[i] ?? DBNull.Value;
					r.adapter.SelectCommand.Parameters.Add(p);
				}
				r.builder.DataAdapter = r.adapter;
				rs[RSGuid] = r;
				return Fill(r.adapter, MaxRows);
			}
			public void AcceptChangesRS(Guid RSGuid, DataSet Changes)
			{
				RecordSet r = rs[RSGuid];
				if (Changes == null || Changes.Tables.Count == 0) return;
				r.adapter.InsertCommand = r.builder.GetInsertCommand();
				r.adapter.UpdateCommand = r.builder.GetUpdateCommand();
				r.adapter.DeleteCommand = r.builder.GetDeleteCommand();
				foreach (DbCommand c in new[] { r.adapter.InsertCommand, r.adapter.UpdateCommand, r.adapter.DeleteCommand }) c.Transaction = tx;
				r.adapter.Update(Changes.Tables[0]);
			}
			public void CloseRS(Guid RSGuid) { rs.Remove(RSGuid); }
			public object[] GetRSParams(Guid RSGuid) { return rs[RSGuid].parameters; }
		}

		/// <summary>The serializers of a method's request and response elements, as the client's proxy builds them.</summary>
		private XmlSerializer[] SerializersFor(MethodInfo mi)
		{
			XmlSerializer[] s;
			if (serializers.TryGetValue(mi.Name, out s)) return s;
			XmlReflectionImporter imp = new XmlReflectionImporter();
			XmlReflectionMember[] ins = mi.GetParameters().Select(p => new XmlReflectionMember { MemberName = p.Name, MemberType = p.ParameterType }).ToArray();
			XmlReflectionMember[] outs = mi.ReturnType == typeof(void) ? new XmlReflectionMember[0] : new[] { new XmlReflectionMember { MemberName = mi.Name + "Result", MemberType = mi.ReturnType } };
			s = new[] {
				XmlSerializer.FromMappings(new XmlMapping[] { imp.ImportMembersMapping(mi.Name, NS, ins, true) })[0],
				XmlSerializer.FromMappings(new XmlMapping[] { imp.ImportMembersMapping(mi.Name + "Response", NS, outs, true) })[0] };
			serializers[mi.Name] = s;
			return s;
		}

		/// <summary>
		/// Requests are served one at a time on this thread, so a slow query in one session holds
		/// up every other client, which a hosted web service would serve in parallel.
		/// </summary>
		private void Serve()
		{
			while (!stopping)
			{
				HttpListenerContext ctx;
				try { ctx = http.GetContext(); }
				catch (Exception) { return; }
				try { Handle(ctx); }
				catch (Exception) { try { ctx.Response.Abort(); } catch (Exception) { } }
			}
		}

		private void Handle(HttpListenerContext ctx)
		{
			Cookie ck = ctx.Request.Cookies["RDBWS_Session"];
			string sid = ck != null ? ck.Value : Guid.NewGuid().ToString("N");
			Session ses;
			if (!sessions.TryGetValue(sid, out ses)) sessions[sid] = ses = new Session { owner = this };
			ctx.Response.AppendCookie(new Cookie("RDBWS_Session", sid, "/"));

			// A streaming reader keeps the envelope's namespace declarations (xsi:type="xsd:int") in scope.
			XmlReader call = XmlReader.Create(ctx.Request.InputStream);
			call.ReadToFollowing("Body", "http://schemas.xmlsoap.org/soap/envelope/");
			do call.Read(); while (!call.EOF && call.NodeType != XmlNodeType.Element);

			XmlWriterSettings ws = new XmlWriterSettings { Encoding = new UTF8Encoding(false) };
			MemoryStream ms = new MemoryStream();
			using (XmlWriter w = XmlWriter.Create(ms, ws))
			{
				w.WriteStartDocument();
				w.WriteStartElement("soap", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
				w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
				w.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
				w.WriteStartElement("soap", "Body", "http://schemas.xmlsoap.org/soap/envelope/");
				try
				{
					MethodInfo mi = call.EOF || call.NamespaceURI != NS ? null : typeof(Session).GetMethod(call.LocalName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
					if (mi == null) throw new InvalidOperationException("Unknown operation " + call.LocalName);
					lock (calls) calls.Add(mi.Name);
					XmlSerializer[] s = SerializersFor(mi);
					object[] args = (object[])s[0].Deserialize(call);
					object result;
					lock (ses) result = mi.Invoke(ses, args);
					s[1].Serialize(w, mi.ReturnType == typeof(void) ? new object[0] : new[] { result });
				}
				catch (Exception e)
				{
					if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
					ctx.Response.StatusCode = 500;
					w.WriteStartElement("soap", "Fault", "http://schemas.xmlsoap.org/soap/envelope/");
					w.WriteElementString("faultcode", "soap:Server");
					w.WriteElementString("faultstring", e.Message);
					w.WriteElementString("detail", "");
					w.WriteEndElement();
				}
				w.WriteEndElement();
				w.WriteEndElement();
			}
			ctx.Response.ContentType = "text/xml; charset=utf-8";
			ctx.Response.ContentLength64 = ms.Length;
			ms.WriteTo(ctx.Response.OutputStream);
			ctx.Response.Close();
		}

		public void Dispose()
		{
			stopping = true;
			try { http.Stop(); http.Close(); } catch (Exception) { }
			foreach (Session s in sessions.Values) try { s.Close(); } catch (Exception) { }
		}
	}
}
