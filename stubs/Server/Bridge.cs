// Stand-in for the publisher's account-transfer site (GameUrls.BRIDGE_URL, bridge.publisher.example),
// which the title opens in its web view (TitleScene.OnChangeDevice) with a form that posts the
// device's UUID. It shares the users with the API: a transfer moves a user to the new device's uuid.
// - POST .../reg/top (UUID of a registered device): a transfer code for that user (8 letters and
//   digits, a new one each time), shown on the page.
// - POST .../update/top (UUID: the fresh uuid of a device without a user): a page whose form asks
//   for the code (field "code") and posts it with the UUID to .../update/done.
// - POST .../update/done (UUID, code): the user holding the code is moved to that uuid (the old device's
//   uuid finds nobody any more) and the code is used up; an unknown code or a uuid already in use
//   gets a page that says so (status 400).
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Web;

namespace Server
{
	static class Bridge
	{
		public static bool Handles(string path)
		{
			return path.StartsWith(new Uri(GameUrls.BRIDGE_URL).AbsolutePath, StringComparison.Ordinal);
		}

		/// <summary>One form posted to the site (under the state's lock).</summary>
		public static Reply Post(ServerState s, string path, byte[] body)
		{
			NameValueCollection form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body ?? new byte[0]));
			string uuid = form["UUID"] ?? string.Empty;
			string page = path.Substring(new Uri(GameUrls.BRIDGE_URL).AbsolutePath.Length);
			if (page == "reg/top")
			{
				UserRecord u = s.FindByUuid(uuid);
				if (u == null) return Page(400, "No data is registered for this device.");
				u.TransferCode = s.NewCode(8);
				return Page(200, "Transfer code: " + u.TransferCode + "<p>Enter it on your new device.</p>");
			}
			if (page == "update/top")
				return Page(200, "<form method=\"post\" action=\"done\"><input type=\"hidden\" name=\"UUID\" value=\"" + WebUtility.HtmlEncode(uuid)
					+ "\">Transfer code: <input type=\"text\" name=\"code\"><input type=\"submit\" value=\"OK\"></form>");
			if (page == "update/done")
			{
				string code = (form["code"] ?? string.Empty).Trim().ToUpperInvariant();
				UserRecord u = code.Length == 0 ? null : s.FindByTransferCode(code);
				if (u == null) return Page(400, "Unknown transfer code.");
				if (uuid.Length == 0 || s.FindByUuid(uuid) != null) return Page(400, "This device already has data.");
				s.MoveUser(u, uuid);
				u.TransferCode = null;
				return Page(200, "Your data has moved to this device. Close this page.");
			}
			return Page(404, "Not found.");
		}

		static Reply Page(int status, string body)
		{
			return Reply.Raw(status, "text/html; charset=utf-8", Encoding.UTF8.GetBytes("<!DOCTYPE html>\n<html><body>" + body + "</body></html>\n"));
		}
	}
}
