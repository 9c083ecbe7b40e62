// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm — real HTTP over HttpClient on a background task, results published at a frame start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// A request starts at once on a background task; its result (isDone, text, bytes, error) becomes visible at the
	/// start of the next Engine.Step, which waits (real time, up to 10 s) for requests still in flight.
	/// </summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		static readonly List<WWW> s_Pending = new List<WWW>();

		readonly string m_Url;
		Task m_Task;
		volatile bool m_Published;
		byte[] m_Bytes = new byte[0];
		string m_Error;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		Texture2D m_Texture;

		// filled by the background task
		byte[] r_Bytes;
		string r_Error;
		Dictionary<string, string> r_Headers;

		public WWW(string url) : this(url, HttpMethod.Get, null, null) { }

		public WWW(string url, byte[] postData) : this(url, HttpMethod.Post, postData, null) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, HttpMethod.Post, postData, headers) { }

		public WWW(string url, WWWForm form) : this(url, HttpMethod.Post, form.data, form.headers) { }

		WWW(string url, HttpMethod method, byte[] body, Dictionary<string, string> headers)
		{
			m_Url = url;
			if (method == HttpMethod.Post && body == null) body = new byte[0];
			Dictionary<string, string> hs = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
			m_Task = Task.Run(() => Run(method, body, hs));
			lock (s_Pending) s_Pending.Add(this);
		}

		async Task Run(HttpMethod method, byte[] body, Dictionary<string, string> headers)
		{
			try
			{
				Uri uri;
				if (!Uri.TryCreate(m_Url, UriKind.Absolute, out uri))
				{
					r_Error = "<url> malformed";
					return;
				}
				if (uri.IsFile)
				{
					r_Bytes = File.ReadAllBytes(uri.LocalPath);
					return;
				}
				using (HttpRequestMessage req = new HttpRequestMessage(method, uri))
				{
					if (body != null)
					{
						ByteArrayContent content = new ByteArrayContent(body);
						string ct;
						if (!headers.TryGetValue("Content-Type", out ct)) ct = "application/x-www-form-urlencoded";
						content.Headers.TryAddWithoutValidation("Content-Type", ct);
						req.Content = content;
					}
					foreach (KeyValuePair<string, string> h in headers)
						if (!string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
							req.Headers.TryAddWithoutValidation(h.Key, h.Value);
					using (HttpResponseMessage resp = await s_Client.SendAsync(req).ConfigureAwait(false))
					{
						r_Bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
						Dictionary<string, string> rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
						rh["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
						r_Headers = rh;
						if (!resp.IsSuccessStatusCode)
							r_Error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				Exception inner = e;
				while (inner.InnerException != null) inner = inner.InnerException;
				r_Error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host (" + inner.Message + ")";
			}
		}

		void Publish()
		{
			if (r_Bytes != null) m_Bytes = r_Bytes;
			m_Error = r_Error;
			if (r_Headers != null) m_ResponseHeaders = r_Headers;
			m_Published = true;
		}

		/// <summary>Engine.Step: waits for requests in flight (up to the budget in real time) and publishes the finished ones.</summary>
		internal static void CompletePending(TimeSpan budget)
		{
			WWW[] list;
			lock (s_Pending) list = s_Pending.ToArray();
			if (list.Length == 0) return;
			DateTime end = DateTime.UtcNow + budget;
			foreach (WWW w in list)
			{
				TimeSpan left = end - DateTime.UtcNow;
				if (left < TimeSpan.Zero) left = TimeSpan.Zero;
				try { w.m_Task.Wait(left); } catch (Exception) { }
				if (w.m_Task.IsCompleted)
				{
					w.Publish();
					lock (s_Pending) s_Pending.Remove(w);
				}
			}
		}

		internal static void AbandonPending()
		{
			lock (s_Pending) s_Pending.Clear();
		}

		public override bool keepWaiting { get { return !m_Published; } }

		public bool isDone { get { return m_Published; } }
		/// <summary>
		/// Progress jumps from 0 to 1 when the result is published in this stub, while Unity
		/// reports fractional progress as the download proceeds.
		/// </summary>
		public float progress { get { return m_Published ? 1f : 0f; } }
		public float uploadProgress { get { return m_Published ? 1f : 0f; } }
		public int bytesDownloaded { get { return m_Published ? m_Bytes.Length : 0; } }
		public string url { get { return m_Url; } }

		/// <summary>Null on success; "404 Not Found"-style text for a non-2xx answer, or a transport failure message.</summary>
		public string error { get { return m_Published ? m_Error : null; } }

		public byte[] bytes { get { return m_Published ? m_Bytes : new byte[0]; } }

		public string text
		{
			get
			{
				if (!m_Published) return "";
				string s = Encoding.UTF8.GetString(m_Bytes);
				return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
			}
		}

		public Dictionary<string, string> responseHeaders { get { return m_Published ? m_ResponseHeaders : new Dictionary<string, string>(); } }

		/// <summary>
		/// This stub keeps one cached texture and, if first read before the result is published,
		/// leaves it unloaded; Unity allocates a new Texture2D on each read.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				if (m_Texture == null)
				{
					m_Texture = new Texture2D(2, 2);
					if (m_Published) m_Texture.LoadImage(m_Bytes);
				}
				return m_Texture;
			}
		}

		/// <summary>
		/// Returns the same readable texture in this stub; Unity gives a texture that cannot be
		/// read from script.
		/// </summary>
		public Texture2D textureNonReadable { get { return texture; } }

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (tex != null && m_Published) tex.LoadImage(m_Bytes);
		}

		/// <summary>
		/// Does nothing in this stub, so a request in flight still runs and is published later;
		/// Unity aborts any pending request.
		/// </summary>
		public void Dispose() { }

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

		/// <summary>
		/// The encoding argument is ignored in this stub, which escapes as UTF-8; Unity uses the
		/// given encoding.
		/// </summary>
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s.Length == 0) return "";
			return WebUtility.UrlEncode(s);
		}

		public static string UnEscapeURL(string s) { return s == null ? null : WebUtility.UrlDecode(s); }
		public static string UnEscapeURL(string s, Encoding e) { return UnEscapeURL(s); }
	}

	/// <summary>Form fields for a POST: application/x-www-form-urlencoded, or multipart/form-data once binary data is added.</summary>
	public class WWWForm
	{
		class Field
		{
			public string name;
			public byte[] data;
			public string fileName;
			public string mimeType;
		}

		readonly List<Field> m_Fields = new List<Field>();
		bool m_ContainsFiles;
		readonly string m_Boundary;

		public WWWForm()
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			System.Random r = new System.Random();
			char[] b = new char[40];
			for (int i = 0; i < b.Length; i++) b[i] = chars[r.Next(chars.Length)];
			m_Boundary = new string(b);
		}

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

		public void AddField(string fieldName, string value, Encoding e)
		{
			m_Fields.Add(new Field { name = fieldName, data = e.GetBytes(value ?? ""), mimeType = "text/plain; charset=\"utf-8\"" });
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

		public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			m_ContainsFiles = true;
			m_Fields.Add(new Field
			{
				name = fieldName,
				data = contents ?? new byte[0],
				fileName = fileName ?? (fieldName + ".dat"),
				mimeType = mimeType ?? "application/octet-stream"
			});
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> h = new Dictionary<string, string>();
				h["Content-Type"] = m_ContainsFiles ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		public byte[] data
		{
			get
			{
				if (!m_ContainsFiles)
				{
					StringBuilder sb = new StringBuilder();
					foreach (Field f in m_Fields)
					{
						if (sb.Length > 0) sb.Append('&');
						sb.Append(WWW.EscapeURL(f.name)).Append('=').Append(WWW.EscapeURL(Encoding.UTF8.GetString(f.data)));
					}
					return Encoding.UTF8.GetBytes(sb.ToString());
				}
				MemoryStream ms = new MemoryStream();
				foreach (Field f in m_Fields)
				{
					StringBuilder head = new StringBuilder();
					head.Append("--").Append(m_Boundary).Append("\r\n");
					head.Append("Content-Disposition: form-data; name=\"").Append(f.name).Append('"');
					if (f.fileName != null) head.Append("; filename=\"").Append(f.fileName).Append('"');
					head.Append("\r\n");
					head.Append("Content-Type: ").Append(f.mimeType).Append("\r\n\r\n");
					byte[] hb = Encoding.UTF8.GetBytes(head.ToString());
					ms.Write(hb, 0, hb.Length);
					ms.Write(f.data, 0, f.data.Length);
					ms.Write(new byte[] { 13, 10 }, 0, 2);
				}
				byte[] tail = Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n");
				ms.Write(tail, 0, tail.Length);
				return ms.ToArray();
			}
		}
	}
}
