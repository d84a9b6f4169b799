// Stand-in for the game's Java downloader (Android's DownloadManager behind it): enqueued URLs download for real over HTTP on background tasks into the given file:// paths, with per-key status and progress.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Android {
	public class JavaDownloader {
		public class Download {
			public string Key, Url, Path;
			public long Bytes, Total = -1;
			public volatile bool Started, Done, Failed, DiskFull;
			public volatile string Error;
			internal readonly CancellationTokenSource cancel = new CancellationTokenSource();

			public float Progress { get { return Done ? 1f : Total > 0 ? (float)Bytes / Total : 0f; } }
		}

		static readonly HttpClient client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		readonly Dictionary<string, Download> downloads = new Dictionary<string, Download>();

		// Test switches: while Paused, downloads wait (as for a network); while DiskFull, writing a download fails as on a full disk.
		public volatile bool Paused;
		public volatile bool DiskFull;

		public Download Get(string key) { lock (downloads) return downloads.TryGetValue(key, out Download d) ? d : null; }
		public List<Download> Downloads { get { lock (downloads) return downloads.Values.ToList(); } }

		[JavaMethod] internal void enqueueDownload(string key, string url, string fileUri) {
			string path = fileUri.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? "/" + fileUri.Substring(5).TrimStart('/') : fileUri;
			lock (downloads) {
				if (downloads.TryGetValue(key, out Download old)) old.cancel.Cancel();
				downloads[key] = new Download { Key = key, Url = url, Path = path };
			}
		}

		[JavaMethod] internal void beginDownloading() {
			foreach (Download d in Downloads.Where(d => !d.Started)) {
				d.Started = true;
				UnityEngine.UnityHost.NetworkBegin();
				Task.Run(() => Run(d));
			}
		}

		[JavaMethod] internal void cancelPendingRequests() { foreach (Download d in Downloads) d.cancel.Cancel(); }
		[JavaMethod] internal void clearQueue() { lock (downloads) downloads.Clear(); }

		[JavaMethod] internal bool isDone(string key) { Download d = Get(key); return d != null && d.Done; }
		// A key the downloader has no record of counts as failed.
		[JavaMethod] internal bool hadError(string key) { Download d = Get(key); return d == null || d.Failed; }
		[JavaMethod] internal bool hadDiskFullError(string key) { Download d = Get(key); return d != null && d.DiskFull; }
		[JavaMethod] internal bool isPaused(string key) { Download d = Get(key); return d != null && !d.Done && !d.Failed && Paused; }
		[JavaMethod] internal float getProgress(string key) { Download d = Get(key); return d == null ? 0f : d.Progress; }
		// The status above is always current.
		[JavaMethod] internal void updateStatus(string key) { }

		// Writes beside the target first and moves it into place when complete.
		async Task Run(Download d) {
			string part = d.Path + ".incomplete";
			CancellationToken token = d.cancel.Token;
			try {
				while (Paused) await Task.Delay(20, token);
				using (HttpResponseMessage res = await client.GetAsync(d.Url, HttpCompletionOption.ResponseHeadersRead, token)) {
					if (!res.IsSuccessStatusCode) throw new HttpRequestException("HTTP " + (int)res.StatusCode + " " + res.ReasonPhrase);
					d.Total = res.Content.Headers.ContentLength ?? -1;
					if (DiskFull) throw new IOException("No space left on device", 28);
					using (Stream source = await res.Content.ReadAsStreamAsync(token))
					using (FileStream target = File.Create(part)) {
						var buffer = new byte[64 * 1024];
						int n;
						while ((n = await source.ReadAsync(buffer, 0, buffer.Length, token)) > 0) {
							while (Paused) await Task.Delay(20, token);
							if (DiskFull) throw new IOException("No space left on device", 28);
							await target.WriteAsync(buffer, 0, n, token);
							d.Bytes += n;
						}
					}
				}
				File.Move(part, d.Path, true);
				d.Done = true;
			}
			catch (Exception e) {
				d.DiskFull = e is IOException && (e.HResult == 28 || (e.HResult & 0xFFFF) == 0x70 || (e.HResult & 0xFFFF) == 0x27);
				d.Error = e.Message;
				d.Failed = true;
				try { File.Delete(part); } catch (Exception) { }
			}
			finally {
				UnityEngine.UnityHost.NetworkEnd();
			}
		}
	}
}
