// Stand-in for the game's server: the registration area.
// - /api/registration/environments (UserProxy.LoadConnectionServer, at the title's start; response
//   ResponseDataElements.ConnectionServer): the API and CDN hosts the client is to use. They must be
//   hosts RootProxy's tables know (DbName and CDN maps), as the title takes ap_server as its DbName.
// - /api/registration (UserProxy.UserRegistration from the title's InputName; body UserVO.Info, signed
//   with the new uuid sent as X-App-Register; response UserVO.Response): a new user with a fresh id and
//   tag. A name that is empty, too long by InputName's own count, or holds an NG word of
//   Data/ng_words.txt is refused with User_InvalidNameError; an unknown language, a bad country or
//   profile value (not in the app's CSV masters), a bad uuid or one already registered get their own
//   error numbers.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Game.Model;
using Game.VO;

namespace Server
{
	static class Registration
	{
		static readonly Regex UUID = new Regex("^[0-9A-Za-z][0-9A-Za-z-]{7,63}$");

		public static void Register(Router router)
		{
			router.Add("/api/registration/environments", Access.Anyone, Environments);
			router.Add("/api/registration", Access.Device, Registrate);
		}

		static object Environments(Call call)
		{
			ResponseDataElements.ConnectionServer data = new ResponseDataElements.ConnectionServer();
			data.ap_server = call.State.ApServer;
			data.cdn_server = call.State.CdnServer;
			return data;
		}

		static object Registrate(Call call)
		{
			ServerState s = call.State;
			if (call.User != null || s.FindByUuid(call.Uuid) != null) throw new ApiException(ErrorCode.User_UUIDAlreadyUsed);
			if (!UUID.IsMatch(call.Uuid)) throw new ApiException(ErrorCode.User_InvalidUUIDError);
			CheckDevice(call.DeviceType);

			UserVO.Info info = ReadProfile(call);
			CheckName(s, info.name);

			UserRecord user = s.CreateUser(call.Uuid, call.Now);
			ApplyProfile(user, info);
			user.DeviceType = call.DeviceType;

			UserVO.Response response = new UserVO.Response();
			response.id = user.Id;
			response.tag_name = user.TagName;
			return response;
		}

		public static void CheckDevice(string deviceType)
		{
			// GameUtils.GetDeviceType: "2" for this (Android) build, "1" for the other platform.
			if (deviceType != "1" && deviceType != "2") throw new ApiException(ErrorCode.User_UnknownDeviceError);
		}

		/// <summary>The profile fields of a UserVO.Info body, checked.</summary>
		public static UserVO.Info ReadProfile(Call call)
		{
			UserVO.Info info = new UserVO.Info();
			info.name = call.Str("name", string.Empty);
			info.language = call.Int("language");
			info.country = call.Int("country");
			info.constellation = call.Int("constellation");
			info.favorite_animal = call.Int("favorite_animal");
			info.favorite_food = call.Int("favorite_food");
			MasterData m = call.State.Masters;
			if (!Enum.IsDefined(typeof(LanguageMasterVO.LANGUAGE), info.language)) throw new ApiException(ErrorCode.User_UnknownLanguageError);
			if (!Known(m, "country_masters.csv", info.country)) throw new ApiException(ErrorCode.User_UnknownCountryError);
			if (!Known(m, "constellation.csv", info.constellation) || !Known(m, "favorite_animal.csv", info.favorite_animal) || !Known(m, "favorite_food.csv", info.favorite_food))
				throw new ApiException(ErrorCode.User_UnknownProfileError);
			return info;
		}

		/// <summary>A profile code the app's CSV master lists (0 is "secret"); any code from 0 up when the master is not here.</summary>
		static bool Known(MasterData m, string csv, int code)
		{
			HashSet<int> codes = m.CsvCodes(csv);
			return codes.Count > 0 ? codes.Contains(code) : code >= 0;
		}

		public static void ApplyProfile(UserRecord user, UserVO.Info info)
		{
			user.Name = info.name;
			user.Language = info.language;
			user.Country = info.country;
			user.Constellation = info.constellation;
			user.FavoriteAnimal = info.favorite_animal;
			user.FavoriteFood = info.favorite_food;
		}

		/// <summary>
		/// A name is refused (User_InvalidNameError) when it is blank, holds control or surrogate
		/// characters, is longer than InputName lets one type (20, a character above U+2000 counting
		/// two), or holds an NG word (compared without case, width, spaces or marks).
		/// </summary>
		public static void CheckName(ServerState s, string name)
		{
			if (string.IsNullOrWhiteSpace(name)) throw new ApiException(ErrorCode.User_InvalidNameError, 400, "blank name");
			int length = 0;
			foreach (char c in name)
			{
				if (char.IsControl(c) || char.IsSurrogate(c)) throw new ApiException(ErrorCode.User_InvalidNameError, 400, "control or surrogate character");
				length += c > 8192 ? 2 : 1;
			}
			if (length > s.Rules.Int("name_max_length", 20)) throw new ApiException(ErrorCode.User_InvalidNameError, 400, "name too long");
			string normalized = Rules.NormalizeName(name);
			foreach (string word in s.Rules.NgWords)
				if (word.Length > 0 && normalized.Contains(word)) throw new ApiException(ErrorCode.User_InvalidNameError, 400, "NG word \"" + word + "\" in \"" + name + "\"");
		}
	}
}
