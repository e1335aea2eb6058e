// Stand-in for the game's CDN (cache.app.example) and the plain pages of its server: GET
// /Assets/Android/<asset version>/<bundle name> gives the placeholder bundle (AssetBundleDownloader
// fetches RootProxy.CdnServerHost + "/Assets/Android/" + version + "/" + name), and
// /informations/index.html the news page (GameUrls.GetInfomationUrl), and /masters/masters_<version>,
// while the server announces that version (ServerState.MasterVersion), the masters
// (MasterProxy.LoadMasterData): the master database file that MasterBuilder.UpdateMaster writes in
// place of the client's. The client decrypts it first (BaseProxy.Decrypt, AES with its
// AES_KEY_BASE64_PLACEHOLDER key); with no key the file goes out as it is, not encrypted.
using System;
using System.Net;
using System.Text;
using Game.Model;

namespace Server
{
	static class Cdn
	{
		const string BUNDLES = "/Assets/Android/";
		const string MASTERS = "/masters/masters_";

		public static Reply Get(ServerState state, string path, string query)
		{
			lock (state.Sync)
			{
				if (path.StartsWith(BUNDLES)) return Bundle(state, path.Substring(BUNDLES.Length));
				if (path == "/informations/index.html") return Informations(state, query);
				if (path.StartsWith(MASTERS) && path.Substring(MASTERS.Length) == state.MasterVersion)
					return Reply.Raw(200, "application/octet-stream", state.Masters.DatabaseFile());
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
