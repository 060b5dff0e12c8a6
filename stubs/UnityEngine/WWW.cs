// Stand-in for Unity's WWW and WWWForm: real HTTP through HttpClient (a GET, or a POST of the form's fields, url-encoded
// as Unity sends them) and file:// reads. The request completes before the next frame. This machine reaches no outside
// host, so an address that isn't this machine fails at once as an unreachable host would; while the device is offline
// (Network.Connected) every request but a file read fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public Dictionary<string, string> headers = new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		byte[] body = new byte[0];
		Texture2D tex;

		public string url { get; private set; }
		public bool isDone { get; private set; }
		public string error { get; private set; }
		/// <summary>
		/// Only 0 or 1, and always 1 once the constructor has returned, where Unity's WWW reports
		/// fractions while a download runs.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		public Dictionary<string, string> responseHeaders { get; private set; }
		public byte[] bytes { get { return body; } }
		public string text { get { return Encoding.UTF8.GetString(body); } }
		public Texture2D texture
		{
			get
			{
				if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(body); }
				return tex;
			}
		}

		public WWW(string url) : this(url, (byte[])null, null) { }
		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			responseHeaders = new Dictionary<string, string>();
			try { Fetch(postData, headers); }
			catch (Exception e) { error = e.InnerException != null ? e.InnerException.Message : e.Message; body = new byte[0]; }
			isDone = true;
		}

		void Fetch(byte[] postData, Dictionary<string, string> headers)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.IsFile != url.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) { error = "<url> malformed"; return; }
			if (uri.IsFile)
			{
				if (!File.Exists(uri.LocalPath)) { error = "Couldn't open file " + uri.LocalPath; return; }
				body = File.ReadAllBytes(uri.LocalPath);
				return;
			}
			if (!Network.Connected) { error = "Cannot connect to destination host"; return; }
			if (!uri.IsLoopback) { error = "Could not resolve host: " + uri.Host; return; }
			HttpRequestMessage request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				string type;
				// Only the Content-Type entry of headers is sent; Unity's WWW sends every entry of
				// the dictionary as a request header.
				request.Content.Headers.TryAddWithoutValidation("Content-Type", headers != null && headers.TryGetValue("Content-Type", out type) ? type : "application/x-www-form-urlencoded");
			}
			using (HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult())
			{
				body = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				// Content headers such as Content-Type and Content-Length are not in
				// response.Headers, so they are missing here, unlike Unity, which lists them with
				// the others.
				foreach (var h in response.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
		}

		public void LoadImageIntoTexture(Texture2D t) { t.LoadImage(body); }
		public void Dispose() { }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
	}
}
