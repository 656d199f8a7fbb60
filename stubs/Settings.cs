// The stand-ins' settings (not a stand-in for anything): the host passes `key=value` pairs, tests call Set.
// Keys: data (folder for PlayerPrefs, Easy Save files and the stand-in server's state), seed (Random),
// fps, screenWidth, screenHeight, sno (the sign-in's member number), loginType (Guest, Kakao or Facebook),
// signInError (a code the sign-in stand-in refuses with; 0 signs in), port (the stand-in game server's
// port on 127.0.0.1), launchingState (what the sign-in service reports for the game; Success by default).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace StandIn
{
	public static class Settings
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();

		public static void Set(string key, string value) { values[key] = value; }
		public static void Clear() { values.Clear(); }

		/// <summary>Takes `key=value` arguments; returns those that are not settings.</summary>
		public static List<string> Parse(IEnumerable<string> args)
		{
			var rest = new List<string>();
			foreach (string a in args)
			{
				int eq = a.IndexOf('=');
				if (eq > 0) Set(a.Substring(0, eq), a.Substring(eq + 1)); else rest.Add(a);
			}
			return rest;
		}

		public static string Get(string key, string fallback)
		{
			return values.TryGetValue(key, out string v) ? v : fallback;
		}

		public static int GetInt(string key, int fallback)
		{
			return values.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : fallback;
		}

		public static string DataFolder
		{
			get
			{
				string dir = Get("data", "data");
				System.IO.Directory.CreateDirectory(dir);
				return dir;
			}
		}
	}
}
