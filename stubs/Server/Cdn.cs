// Stand-in for the game's CDN (cache.app.example) and the plain pages of its server: GET
// /Assets/Android/<asset version>/<bundle name> gives the placeholder bundle (AssetBundleDownloader
// fetches RootProxy.CdnServerHost + "/Assets/Android/" + version + "/" + name), and
// /informations/index.html the news page (GameUrls.GetInfomationUrl). Master downloads
// (/masters/masters_<version>) are not found: the server announces no newer masters.
using System;
using System.Net;
using System.Text;
using Game.Model;

namespace Server
{
	static class Cdn
	{
		const string BUNDLES = "/Assets/Android/";

		public static Reply Get(ServerState state, string path, string query)
		{
			lock (state.Sync)
			{
				if (path.StartsWith(BUNDLES)) return Bundle(state, path.Substring(BUNDLES.Length));
				if (path == "/informations/index.html") return Informations(state, query);
			}
			return NotFound();
		}

		static Reply Bundle(ServerState state, string rest)
		{
			int slash = rest.IndexOf('/');
			int version;
			if (slash <= 0 || !int.TryParse(rest.Substring(0, slash), out version) || version != state.AssetVersion) return NotFound();
			Bundles.Bundle bundle = state.Bundles.Find(Uri.UnescapeDataString(rest.Substring(slash + 1)));
			if (bundle == null) return NotFound();
			return Reply.Raw(200, "application/octet-stream", Bundles.FileOf(bundle));
		}

		static Reply Informations(ServerState state, string query)
		{
			StringBuilder b = new StringBuilder("<!DOCTYPE html>\n<html><head><meta charset=\"utf-8\"><title>Information</title></head><body>\n<ul>\n");
			foreach (string news in state.Informations) b.Append("<li>").Append(WebUtility.HtmlEncode(news)).Append("</li>\n");
			b.Append("</ul>\n</body></html>\n");
			return Reply.Raw(200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(b.ToString()));
		}

		static Reply NotFound()
		{
			return Reply.Raw(404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("Not Found"));
		}
	}
}
