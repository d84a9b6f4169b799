// Stand-in for UnityEngine.WWW (Unity 4): real HTTP over HttpClient on a background task (file:// URLs read the file), yielded on by a coroutine until done; the hosts the code names go to GAME_SERVER_URL.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW : CustomYieldInstruction, IDisposable {
		readonly string urlField;
		volatile bool done;
		byte[] data;
		string errorField;
		AssetBundle bundle;
		readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
			urlField = url;
			UnityHost.NetworkBegin();
			Task.Run(() => Run(postData, headers));
		}

		// No cache is kept: the bundle is read again from its URL.
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		public string url { get { return urlField; } }
		public bool isDone { get { return done; } }
		/// <summary>
		/// Gives only 0 until the request ends and 1 after it; Unity's WWW reports the fraction
		/// downloaded in between.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public override bool keepWaiting { get { return !done; } }
		public string error { get { return done ? errorField : null; } }
		public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
		public Dictionary<string, string> responseHeaders { get { return done ? headers : new Dictionary<string, string>(); } }

		public Texture2D texture {
			get {
				var tex = new Texture2D(8, 8);
				LoadImageIntoTexture(tex);
				return tex;
			}
		}

		// The texture takes the image's size (PNG or JPEG); data that is no image gives Unity's 8x8 placeholder.
		public void LoadImageIntoTexture(Texture2D tex) {
			if (tex == null) return;
			// Only the width and height change here and no pixels are read, whereas Unity decodes
			// the image into the texture.
			if (!ImageSize(bytes, out tex.w, out tex.h)) { tex.w = 8; tex.h = 8; }
		}

		public AssetBundle assetBundle {
			get {
				if (bundle == null && done && errorField == null && data != null) bundle = AssetBundle.FromBytes(data);
				return bundle;
			}
		}

		/// <summary>
		/// Does nothing here, and the background request runs on to its end; Unity's Dispose aborts
		/// a download still in progress and frees the object.
		/// </summary>
		public void Dispose() { }

		async Task Run(byte[] postData, Dictionary<string, string> requestHeaders) {
			try {
				if (urlField.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) {
					string path = "/" + Uri.UnescapeDataString(urlField.Substring(5)).TrimStart('/');
					if (File.Exists(path)) data = File.ReadAllBytes(path);
					else errorField = "Couldn't open file " + path;
					return;
				}
				using (var msg = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, HTTP.GameServerRoute.Resolve(urlField))) {
					if (postData != null) {
						msg.Content = new ByteArrayContent(postData);
						msg.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					if (requestHeaders != null)
						foreach (KeyValuePair<string, string> h in requestHeaders) {
							if (msg.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) {
								msg.Content.Headers.Remove(h.Key);
								msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
							}
							else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
					using (HttpResponseMessage res = await HTTP.Request.client.SendAsync(msg)) {
						headers["STATUS"] = "HTTP/" + res.Version + " " + (int)res.StatusCode + " " + res.ReasonPhrase;
						foreach (var h in res.Headers) headers[h.Key] = string.Join(", ", h.Value);
						foreach (var h in res.Content.Headers) headers[h.Key] = string.Join(", ", h.Value);
						data = await res.Content.ReadAsByteArrayAsync();
						if ((int)res.StatusCode >= 400) errorField = (int)res.StatusCode + " " + res.ReasonPhrase;
					}
				}
			}
			catch (Exception e) {
				errorField = e.Message;
			}
			finally {
				done = true;
				UnityHost.NetworkEnd();
			}
		}

		static bool ImageSize(byte[] b, out int width, out int height) {
			width = height = 0;
			if (b.Length >= 24 && b[0] == 137 && b[1] == 80 && b[2] == 78 && b[3] == 71) {
				width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				return width > 0 && height > 0;
			}
			if (b.Length >= 4 && b[0] == 0xFF && b[1] == 0xD8) {
				int i = 2;
				while (i + 9 < b.Length) {
					if (b[i] != 0xFF) { i++; continue; }
					byte marker = b[i + 1];
					int length = (b[i + 2] << 8) | b[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
						height = (b[i + 5] << 8) | b[i + 6];
						width = (b[i + 7] << 8) | b[i + 8];
						return width > 0 && height > 0;
					}
					i += 2 + length;
				}
			}
			return false;
		}
	}
}
