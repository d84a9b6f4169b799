// Stand-in for UnityHTTP's HTTP.Request: real HTTP over HttpClient on a background task; Send() returns the request, which a coroutine yields on until it is done.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP {
	public class Request : CustomYieldInstruction {
		internal static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		public string method;
		public Uri uri;
		public byte[] bytes;
		public float timeout;
		public Response response;
		public Exception exception;
		volatile bool done;

		public Request(string method, string uri) : this(method, uri, null) { }
		public Request(string method, string uri, byte[] bytes) {
			this.method = method;
			this.uri = new Uri(uri);
			this.bytes = bytes;
		}

		public bool isDone { get { return done; } }
		public override bool keepWaiting { get { return !done; } }

		public Request Send() {
			response = null;
			exception = null;
			done = false;
			UnityHost.NetworkBegin();
			Task.Run(Run);
			return this;
		}

		async Task Run() {
			var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
			try {
				using (var msg = new HttpRequestMessage(new HttpMethod(method), GameServerRoute.Resolve(uri))) {
					if (bytes != null) msg.Content = new ByteArrayContent(bytes);
					using (HttpResponseMessage res = await client.SendAsync(msg, cts.Token))
						response = await Response.Read(res, cts.Token);
				}
			}
			catch (OperationCanceledException) when (cts.IsCancellationRequested) {
				exception = new TimeoutException("Request timed out after " + timeout + " s: " + uri);
			}
			catch (Exception e) {
				exception = e;
			}
			finally {
				cts.Dispose();
				done = true;
				UnityHost.NetworkEnd();
			}
		}
	}
}
