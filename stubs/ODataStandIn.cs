// Stands in for an OData (version 4) service with its OAuth 2.0 authorization server, the kind of
// remote service IOTConnector keeps documents in. It listens on 127.0.0.1 and keeps the
// entities of one entity set in memory: GET /{set}(key) and GET /{set}?$filter=&$orderby=&$top=
// &$skip=&$count=true, GET /{set}/$count, POST /{set} (201 with the new entity, the key given by a
// counter), POST /{set}(key) with X-HTTP-Method: PATCH or MERGE, PATCH, PUT (204), DELETE /{set}(key)
// (204); answers application/json. GET /oauth/authorize sends the browser back to redirect_uri with a
// code; POST /oauth/token trades that code (or a refresh token) for an access token, which every
// other request must then carry as "Authorization: Bearer".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml;
using System.Xml.Linq;

namespace stubs
{
	public class ODataStandIn : IDisposable
	{
		private readonly HttpListener http = new HttpListener();
		private readonly string root, set, key, clientId, clientSecret;
		private readonly SortedDictionary<long, Dictionary<string, object>> rows = new SortedDictionary<long, Dictionary<string, object>>();
		private readonly HashSet<string> codes = new HashSet<string>();
		private readonly HashSet<string> tokens = new HashSet<string>(), refreshTokens = new HashSet<string>();
		private long counter;
		/// <summary>Every request received, as "METHOD path-and-query" (X-HTTP-Method appended).</summary>
		public readonly List<string> Requests = new List<string>();

		/// <summary>A service at http://127.0.0.1:port/root/ keeping the entity set named set, keyed by
		/// the integer property key; clientId and clientSecret are the one client its OAuth server knows.</summary>
		public ODataStandIn(int port, string root, string set, string key, string clientId, string clientSecret)
		{
			this.root = "/" + root.Trim('/');
			this.set = set;
			this.key = key;
			this.clientId = clientId;
			this.clientSecret = clientSecret;
			http.Prefixes.Add("http://127.0.0.1:" + port + "/");
			http.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		/// <summary>Adds an entity as the service's own data; its key comes from the counter.</summary>
		public long Add(Dictionary<string, object> entity)
		{
			lock (rows)
			{
				long id = ++counter;
				entity[key] = id;
				rows[id] = entity;
				return id;
			}
		}

		/// <summary>The entity of that key as the service keeps it, or null.</summary>
		public Dictionary<string, object> Get(long id)
		{
			lock (rows)
				return rows.TryGetValue(id, out var r) ? new Dictionary<string, object>(r) : null;
		}

		public void Dispose()
		{
			try { http.Stop(); http.Close(); } catch (ObjectDisposedException) { }
		}

		private void Serve()
		{
			while (http.IsListening)
			{
				HttpListenerContext c;
				try { c = http.GetContext(); }
				catch (Exception) { return; }
				// Any exception from Handle, such as one from a malformed $filter, an unknown
				// function or a body that is not JSON, is answered with 500, where an OData
				// service answers a bad request with 400.
				try { Handle(c); }
				catch (Exception e) { Send(c.Response, 500, Error(e.Message)); }
			}
		}

		private void Handle(HttpListenerContext c)
		{
			HttpListenerRequest req = c.Request;
			string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
			string method = req.HttpMethod;
			if (req.Headers["X-HTTP-Method"] != null && method == "POST")
				method = req.Headers["X-HTTP-Method"].ToUpperInvariant();
			string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
			lock (Requests)
				Requests.Add(method + " " + req.Url.PathAndQuery);

			if (path == "/oauth/authorize" && method == "GET")
			{
				Authorize(c);
				return;
			}
			if (path == "/oauth/token" && method == "POST")
			{
				Token(c.Response, HttpUtility.ParseQueryString(body));
				return;
			}
			string auth = req.Headers["Authorization"] ?? "";
			lock (tokens)
			{
				if (!auth.StartsWith("Bearer ") || !tokens.Contains(auth.Substring(7)))
				{
					Send(c.Response, 401, Error("A valid access token is required"));
					return;
				}
			}
			string prefix = root + "/" + set;
			// Only the one entity set is served: the service document and $metadata fall through
			// to 404 here (after the token check), whereas an OData service answers both.
			if (!path.StartsWith(prefix))
			{
				Send(c.Response, 404, Error("No resource " + path));
				return;
			}
			string rest = path.Substring(prefix.Length);
			lock (rows)
			{
				if (rest.Length == 0 || rest == "/$count")
				{
					if (method == "GET")
						Query(c.Response, req.QueryString, rest.Length > 0);
					else if (method == "POST")
					{
						Dictionary<string, object> e = Parse(body);
						e.Remove(key);
						long id = ++counter;
						e[key] = id;
						rows[id] = e;
						c.Response.AddHeader("Location", "http://" + req.Url.Authority + prefix + "(" + id + ")");
						Send(c.Response, 201, Entity(e));
					}
					else
						Send(c.Response, 405, Error("Method not allowed"));
					return;
				}
				long k;
				if (!(rest.StartsWith("(") && rest.EndsWith(")") && long.TryParse(rest.Substring(1, rest.Length - 2).Replace(key + "=", ""), out k)))
				{
					Send(c.Response, 400, Error("Bad key " + rest));
					return;
				}
				if (!rows.TryGetValue(k, out var row))
				{
					Send(c.Response, 404, Error(set + "(" + k + ") not found"));
					return;
				}
				switch (method)
				{
					case "GET":
						Send(c.Response, 200, Entity(row));
						break;
					case "PATCH":
					case "MERGE":
					case "PUT":
						Dictionary<string, object> e = Parse(body);
						// Properties left out of a PUT body disappear from the entity here,
						// whereas an OData service resets them to their default values.
						if (method == "PUT")
							row.Clear();
						foreach (var p in e)
							if (p.Key != key)
								row[p.Key] = p.Value;
						row[key] = k;
						Send(c.Response, 204, null);
						break;
					case "DELETE":
						rows.Remove(k);
						Send(c.Response, 204, null);
						break;
					default:
						Send(c.Response, 405, Error("Method not allowed"));
						break;
				}
			}
		}

		/// <summary>
		/// A code is issued at once, with no sign-in or consent step. A bad request gets a 400
		/// response instead of what OAuth 2.0 asks for once the client and redirect_uri are valid,
		/// which is a redirect carrying the error.
		/// </summary>
		private void Authorize(HttpListenerContext c)
		{
			var q = c.Request.QueryString;
			string redirect = q["redirect_uri"] ?? "";
			if (q["response_type"] != "code" || q["client_id"] != clientId || redirect.Length == 0)
			{
				Send(c.Response, 400, "{\"error\":\"invalid_request\"}");
				return;
			}
			string code = Guid.NewGuid().ToString("N");
			lock (tokens)
				codes.Add(code);
			c.Response.Redirect(redirect + (redirect.Contains("?") ? "&" : "?") + "code=" + code
				+ (q["state"] != null ? "&state=" + Uri.EscapeDataString(q["state"]) : ""));
			c.Response.Close();
		}

		private void Token(HttpListenerResponse r, System.Collections.Specialized.NameValueCollection f)
		{
			lock (tokens)
			{
				string err = null;
				// The client is recognised only from client_id and client_secret in the form body.
				// HTTP Basic credentials, which an OAuth 2.0 server must accept, are not read. A
				// code is redeemed without checking the redirect_uri or the client it was issued
				// for.
				if (f["client_id"] != clientId || f["client_secret"] != clientSecret)
					err = "invalid_client";
				else if (f["grant_type"] == "authorization_code")
				{
					// A code is good once.
					if (f["code"] == null || !codes.Remove(f["code"]))
						err = "invalid_grant";
				}
				else if (f["grant_type"] == "refresh_token")
				{
					if (f["refresh_token"] == null || !refreshTokens.Remove(f["refresh_token"]))
						err = "invalid_grant";
				}
				else
					err = "unsupported_grant_type";
				if (err != null)
				{
					Send(r, 400, "{\"error\":\"" + err + "\",\"error_description\":\"The token request was refused (" + err + ")\"}");
					return;
				}
				// The answer carries no expires_in, and access tokens here never expire. Each
				// refresh consumes the old refresh token, while access tokens issued earlier stay
				// valid.
				string token = Guid.NewGuid().ToString("N"), refresh = Guid.NewGuid().ToString("N");
				tokens.Add(token);
				refreshTokens.Add(refresh);
				Send(r, 200, "{\"access_token\":\"" + token + "\",\"token_type\":\"Bearer\",\"refresh_token\":\"" + refresh + "\"}");
			}
		}

		private void Query(HttpListenerResponse r, System.Collections.Specialized.NameValueCollection q, bool countOnly)
		{
			IEnumerable<Dictionary<string, object>> l = rows.Values;
			if (!string.IsNullOrEmpty(q["$filter"]))
			{
				Filter f = new Filter(q["$filter"]);
				l = l.Where(e => Filter.True(f.Eval(e)));
			}
			List<Dictionary<string, object>> all = l.ToList();
			if (countOnly)
			{
				Send(r, 200, all.Count.ToString(CultureInfo.InvariantCulture), "text/plain");
				return;
			}
			if (!string.IsNullOrEmpty(q["$orderby"]))
			{
				foreach (string o in Enumerable.Reverse(q["$orderby"].Split(',')))
				{
					string[] p = o.Trim().Split(' ');
					Comparison<Dictionary<string, object>> cmp = (a, b) => Filter.Compare(a.TryGetValue(p[0], out var x) ? x : null, b.TryGetValue(p[0], out var y) ? y : null);
					all = p.Length > 1 && p[1] == "desc" ? all.OrderByDescending(e => e, Comparer<Dictionary<string, object>>.Create(cmp)).ToList()
						: all.OrderBy(e => e, Comparer<Dictionary<string, object>>.Create(cmp)).ToList();
				}
			}
			IEnumerable<Dictionary<string, object>> page = all;
			if (q["$skip"] != null)
				page = page.Skip(int.Parse(q["$skip"]));
			if (q["$top"] != null)
				page = page.Take(int.Parse(q["$top"]));
			StringBuilder sb = new StringBuilder("{\"@odata.context\":\"$metadata#" + set + "\"");
			if (q["$count"] == "true")
				sb.Append(",\"@odata.count\":").Append(all.Count);
			sb.Append(",\"value\":[").Append(string.Join(",", page.Select(e => Json(e)))).Append("]}");
			Send(r, 200, sb.ToString());
		}

		private string Entity(Dictionary<string, object> e)
		{
			return "{\"@odata.context\":\"$metadata#" + set + "/$entity\"," + Json(e).Substring(1);
		}

		private static string Json(Dictionary<string, object> e)
		{
			return "{" + string.Join(",", e.Select(p => Quote(p.Key) + ":" + Value(p.Value))) + "}";
		}

		private static string Value(object v)
		{
			if (v == null)
				return "null";
			if (v is bool b)
				return b ? "true" : "false";
			if (v is string s)
				return Quote(s);
			return Convert.ToString(v, CultureInfo.InvariantCulture);
		}

		private static string Quote(string s)
		{
			StringBuilder sb = new StringBuilder("\"");
			foreach (char ch in s)
			{
				if (ch == '"' || ch == '\\')
					sb.Append('\\').Append(ch);
				else if (ch < ' ')
					sb.Append("\\u").Append(((int)ch).ToString("x4"));
				else
					sb.Append(ch);
			}
			return sb.Append('"').ToString();
		}

		private static string Error(string message)
		{
			return "{\"error\":{\"code\":\"\",\"message\":" + Quote(message) + "}}";
		}

		/// <summary>A flat JSON object: its properties (annotations "@..." left out) as string, decimal, bool or null.</summary>
		private static Dictionary<string, object> Parse(string json)
		{
			Dictionary<string, object> d = new Dictionary<string, object>();
			if (json.Trim().Length == 0)
				return d;
			using (XmlDictionaryReader rd = JsonReaderWriterFactory.CreateJsonReader(Encoding.UTF8.GetBytes(json), XmlDictionaryReaderQuotas.Max))
			{
				XElement x = XElement.Load(rd);
				foreach (XElement p in x.Elements())
				{
					string name = p.Attribute("item")?.Value ?? XmlConvert.DecodeName(p.Name.LocalName);
					if (name.StartsWith("@") || name.Contains("@odata"))
						continue;
					switch ((string)p.Attribute("type"))
					{
						case "null": d[name] = null; break;
						case "number": d[name] = decimal.Parse(p.Value, NumberStyles.Float, CultureInfo.InvariantCulture); break;
						case "boolean": d[name] = p.Value == "true"; break;
						default: d[name] = p.Value; break;
					}
				}
			}
			return d;
		}

		private void Send(HttpListenerResponse r, int status, string body, string type = "application/json; odata.metadata=minimal")
		{
			r.StatusCode = status;
			if (status != 204)
			{
				r.AddHeader("OData-Version", "4.0");
				byte[] b = Encoding.UTF8.GetBytes(body ?? "");
				r.ContentType = type;
				r.ContentLength64 = b.Length;
				r.OutputStream.Write(b, 0, b.Length);
			}
			r.Close();
		}

		/// <summary>
		/// An OData $filter expression, evaluated on an entity: or/and/not, eq ne gt ge lt le,
		/// parentheses, string literals, numbers, null/true/false, property names and the functions
		/// tolower, toupper, trim, length, contains, startswith, endswith, indexof.
		/// </summary>
		private class Filter
		{
			private readonly List<string> t = new List<string>();
			private int i;
			private Dictionary<string, object> e;
			private readonly string text;

			public Filter(string s)
			{
				text = s;
				int p = 0;
				while (p < s.Length)
				{
					char ch = s[p];
					if (char.IsWhiteSpace(ch)) { p++; continue; }
					int st = p;
					if (ch == '\'')
					{
						p++;
						while (p < s.Length && !(s[p] == '\'' && (p + 1 >= s.Length || s[p + 1] != '\''))) p += s[p] == '\'' ? 2 : 1;
						p++;
					}
					else if (ch == '(' || ch == ')' || ch == ',')
						p++;
					else
						while (p < s.Length && !char.IsWhiteSpace(s[p]) && "(),".IndexOf(s[p]) < 0) p++;
					t.Add(s.Substring(st, p - st));
				}
			}

			public object Eval(Dictionary<string, object> entity)
			{
				e = entity;
				i = 0;
				object v = Or();
				if (i != t.Count)
					throw new Exception("Bad $filter: " + text);
				return v;
			}

			private string Peek() { return i < t.Count ? t[i] : ""; }
			private string Next() { return t[i++]; }
			private void Expect(string s) { if (Next() != s) throw new Exception("Bad $filter: " + text); }

			private object Or()
			{
				object v = And();
				while (Peek() == "or") { Next(); object w = And(); v = True(v) || True(w); }
				return v;
			}

			private object And()
			{
				object v = Cmp();
				while (Peek() == "and") { Next(); object w = Cmp(); v = True(v) && True(w); }
				return v;
			}

			private object Cmp()
			{
				object a = Unary();
				string op = Peek();
				if (op != "eq" && op != "ne" && op != "gt" && op != "ge" && op != "lt" && op != "le")
					return a;
				Next();
				object b = Unary();
				if (op == "eq") return Compare(a, b) == 0 && (a == null) == (b == null);
				if (op == "ne") return !(Compare(a, b) == 0 && (a == null) == (b == null));
				if (a == null || b == null) return false;
				int c = Compare(a, b);
				return op == "gt" ? c > 0 : op == "ge" ? c >= 0 : op == "lt" ? c < 0 : c <= 0;
			}

			private object Unary()
			{
				if (Peek() == "not") { Next(); return !True(Unary()); }
				return Primary();
			}

			private object Primary()
			{
				string s = Next();
				if (s == "(") { object v = Or(); Expect(")"); return v; }
				if (s.StartsWith("'")) return s.Substring(1, s.Length - 2).Replace("''", "'");
				if (s == "null") return null;
				if (s == "true" || s == "false") return s == "true";
				if (decimal.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out decimal n)) return n;
				if (Peek() == "(")
				{
					Next();
					List<object> args = new List<object>();
					while (Peek() != ")") { args.Add(Or()); if (Peek() == ",") Next(); }
					Next();
					string a0 = Convert.ToString(args[0], CultureInfo.InvariantCulture) ?? "";
					string a1 = args.Count > 1 ? Convert.ToString(args[1], CultureInfo.InvariantCulture) ?? "" : "";
					switch (s)
					{
						case "tolower": return args[0] == null ? null : a0.ToLowerInvariant();
						case "toupper": return args[0] == null ? null : a0.ToUpperInvariant();
						case "trim": return args[0] == null ? null : a0.Trim();
						case "length": return (decimal)a0.Length;
						case "contains": return a0.Contains(a1);
						case "startswith": return a0.StartsWith(a1, StringComparison.Ordinal);
						case "endswith": return a0.EndsWith(a1, StringComparison.Ordinal);
						case "indexof": return (decimal)a0.IndexOf(a1, StringComparison.Ordinal);
					}
					throw new Exception("Unknown function " + s);
				}
				return e.TryGetValue(s, out object p) ? p : null;
			}

			public static bool True(object v) { return v is bool b && b; }

			public static int Compare(object a, object b)
			{
				if (a == null || b == null) return (a == null ? 0 : 1) - (b == null ? 0 : 1);
				if (IsNumber(a) && IsNumber(b))
					return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
				return string.CompareOrdinal(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
			}

			private static bool IsNumber(object v) { return v is decimal || v is long || v is int || v is double; }
		}
	}
}
