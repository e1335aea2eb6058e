// Stand-in for the game's server: tutorials cleared (TutorialProxy.SendClearedTutorials, sent from
// GotoHome, and SendClearedStageTutorials; body cleared_codes = "3,5,8"). The codes are kept with the
// user (those the tutorial masters know, when there are masters); the client reads nothing back but
// the status, so the answer is an empty map. Anything that is not a list of numbers is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Model;
using Game.VO;

namespace Server
{
	static class Tutorials
	{
		public static void Register(Router router)
		{
			router.Add("/api/tutorials/save_tutorial", Access.User, call => Save(call, call.User.ClearedTutorials, true));
			router.Add("/api/tutorials/save_stage_tutorial", Access.User, call => Save(call, call.User.ClearedStageTutorials, false));
		}

		static object Save(Call call, HashSet<int> cleared, bool checkMasters)
		{
			HashSet<int> known = new HashSet<int>(call.State.Masters.Tutorials.Select(t => t.code));
			foreach (string part in call.Str("cleared_codes", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
			{
				int code;
				if (!int.TryParse(part.Trim(), out code) || code <= 0) throw new ApiException(ErrorCode.Request_InvalidParamsError);
				if (!checkMasters || known.Count == 0 || known.Contains(code)) cleared.Add(code);
			}
			return new Dictionary<string, object>();
		}
	}
}
