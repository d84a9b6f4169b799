// Not part of UnityHTTP: the stand-ins' one rule that sends the hosts the code names (DingoMgr's game server, AuthenticationTest's auth server) to the address in the setting GAME_SERVER_URL; used by HTTP.Request and UnityEngine.WWW.
using System;

namespace HTTP {
	internal static class GameServerRoute {
		static readonly string[] origins = { "https://bn-prod.gameservice.example", "http://auth-test.example:81" };

		// The URL with a named host's scheme, host and port replaced by GAME_SERVER_URL's (its path goes before the request's); any other URL as it is.
		public static Uri Resolve(Uri uri) {
			string target = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			if (string.IsNullOrEmpty(target) || !uri.IsAbsoluteUri) return uri;
			foreach (string origin in origins) {
				var o = new Uri(origin);
				if (string.Equals(uri.Scheme, o.Scheme, StringComparison.OrdinalIgnoreCase) && string.Equals(uri.Host, o.Host, StringComparison.OrdinalIgnoreCase) && uri.Port == o.Port) {
					var server = new Uri(target);
					return new Uri(server.GetLeftPart(UriPartial.Authority) + server.AbsolutePath.TrimEnd('/') + uri.PathAndQuery);
				}
			}
			return uri;
		}

		public static Uri Resolve(string url) { return Resolve(new Uri(url)); }
	}
}
