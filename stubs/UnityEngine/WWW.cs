// Stand-in for Unity's engine (UnityEngine): WWW and WWWForm, on .NET's HttpClient, which honours
// the standard proxy settings (http_proxy). file:// addresses read the local file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		internal readonly List<(string field, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
		{
			files.Add((fieldName, contents, fileName, mimeType));
		}

		internal HttpContent Content()
		{
			if (files.Count == 0) return new FormUrlEncodedContent(fields);
			var content = new MultipartFormDataContent();
			foreach (var f in fields) content.Add(new StringContent(f.Value), f.Key);
			foreach (var f in files)
			{
				var data = new ByteArrayContent(f.data);
				data.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(f.mime);
				content.Add(data, f.field, f.file);
			}
			return content;
		}
	}

	public class WWW
	{
		/// <summary>
		/// Requests here fail after 30 seconds; Unity's WWW has no timeout.
		/// </summary>
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		readonly Task<byte[]> request;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			request = Task.Run(() => Fetch(url, form));
		}

		async Task<byte[]> Fetch(string url, WWWForm form)
		{
			if (url.StartsWith("file://"))
				return File.ReadAllBytes("/" + url.Substring(7).TrimStart('/'));
			HttpResponseMessage answer = form == null ? await client.GetAsync(url) : await client.PostAsync(url, form.Content());
			if (!answer.IsSuccessStatusCode) throw new HttpRequestException((int)answer.StatusCode + " " + answer.ReasonPhrase);
			return await answer.Content.ReadAsByteArrayAsync();
		}

		public bool isDone { get { return request.IsCompleted; } }

		public string error
		{
			get { return request.IsFaulted ? request.Exception.GetBaseException().Message : null; }
		}

		public byte[] bytes { get { return request.IsCompletedSuccessfully ? request.Result : new byte[0]; } }
		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				LoadImageIntoTexture(t);
				return t;
			}
		}

		// A failed request leaves the texture as it was.
		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (error == null && isDone) tex.Load(bytes);
		}

		// Form encoding; null gives null, as in Unity.
		public static string EscapeURL(string s) { return s == null ? null : WebUtility.UrlEncode(s); }
	}
}
