// Stand-in for UnityHTTP's HTTP.Response: status, message, headers, bytes and text of a finished request.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace HTTP {
	public class Response {
		public int status;
		public string message;
		public byte[] Bytes;
		public Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		public string Text { get { return Bytes == null ? null : Encoding.UTF8.GetString(Bytes); } }

		public List<string> GetHeaders(string name) {
			return headers.TryGetValue(name, out List<string> values) ? values : new List<string>();
		}
		public string GetHeader(string name) {
			List<string> values = GetHeaders(name);
			return values.Count == 0 ? string.Empty : values[values.Count - 1];
		}

		internal static async Task<Response> Read(HttpResponseMessage res, CancellationToken token) {
			var r = new Response { status = (int)res.StatusCode, message = res.ReasonPhrase };
			foreach (var h in res.Headers) r.headers[h.Key] = new List<string>(h.Value);
			foreach (var h in res.Content.Headers) r.headers[h.Key] = new List<string>(h.Value);
			r.Bytes = await res.Content.ReadAsByteArrayAsync(token);
			return r;
		}
	}
}
