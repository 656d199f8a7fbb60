// Stand-in for the game's own server: its state and the commands (see GameServer.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandIn
{
	public sealed partial class GameServer
	{
		sealed class State
		{
			public int nextMail = 1;
			public Dictionary<string, User> users = new Dictionary<string, User>();
			public List<Notice> notices = new List<Notice>();
			public string balance_data = "{\"coin\":[70,25,5],\"social\":[80,17,3]}";
		}

		sealed class User
		{
			public string sns_uid, auth_key, session = "";
			public int member_type, exp, coin = 10000, jewel = 10, social_point = 50, heart = 5;
			public int cm_play_cnt, cm_distance, cm_combo, cm_friendship_gacha, cm_coin_gacha, cm_best_score, cm_max_combo;
			public string cm_best_combination = "", achievement_data = "";
			public int mnum, mcoin, mailListedUpTo;
			public SortedDictionary<int, int> characters = new SortedDictionary<int, int> { { 0, 1 }, { 1, 1 }, { 2, 1 }, { 3, 1 }, { 4, 1 } };
			public List<string> costumes = new List<string>();
			public int[] items = new int[10];
			public List<Mail> mails = new List<Mail>();
			public Dictionary<int, NoticeState> notices = new Dictionary<int, NoticeState>();
			public List<int> achievements = new List<int>();
		}

		sealed class Mail
		{
			public int mail_seq, mail_type, create_ts;
			public string from_sns_uid, msg = "", cu = "", msg_gain = "";
		}

		sealed class Notice
		{
			public int notice_seq, notice_type;
			public long start_ts, end_ts;
			public string img = "", link = "", data_json = "", msg_complete = "";
		}

		sealed class NoticeState
		{
			public int step;
			public string extra = "";
			public bool claimed;
		}

		static State NewState()
		{
			long from = Now - 86400, to = Now + 365L * 86400;
			var s = new State();
			Func<int, int, string, string, Notice> notice = (seq, type, data, msg) =>
				new Notice { notice_seq = seq, notice_type = type, start_ts = from, end_ts = to, img = "notice" + seq + ".png", data_json = data, msg_complete = msg };
			s.notices.Add(notice(1, 1, "", ""));
			s.notices.Add(notice(2, 4, "[{\"off\":20,\"items\":\"c053,i02,g02,js,cs,hs\"}]", ""));
			s.notices.Add(notice(3, 2, "[{\"coin\":500},{\"heart\":1},{\"jewel\":1},{\"items\":\"i05_2\"},{\"coin\":1000},{\"point\":50},{\"jewel\":3}]", "Daily login reward!"));
			s.notices.Add(notice(4, 3, "[{\"num\":1,\"coin\":1000},{\"num\":3,\"jewel\":5},{\"num\":5,\"heart\":5}]", "Invite event reward!"));
			s.notices.Add(notice(5, 7, "{\"coin\":300,\"point\":10}", "Welcome back! Here is a login gift."));
			s.notices.Add(notice(6, 8, "{\"coin\":1000}", "Thank you for your review!"));
			return s;
		}

		// ------------------------------------------------------------------ users and keys

		static string KeyFor(string snsUid) { return snsUid + "." + Md5(snsUid + HashKey).Substring(0, 16); }

		/// <summary>The user a key belongs to; a valid key of a user the state lost brings the user back.</summary>
		User ByKey(string key)
		{
			int dot = key.LastIndexOf('.');
			if (dot <= 0 || KeyFor(key.Substring(0, dot)) != key) return null;
			string sns = key.Substring(0, dot);
			if (!state.users.TryGetValue(sns, out User user)) state.users[sns] = user = new User { sns_uid = sns, auth_key = key };
			return user;
		}

		JsonObject Dispatch(Request q)
		{
			switch (q.Command)
			{
			case "join": return Join(q);
			case "login": return Login(q);
			}
			User u = ByKey(q["k"]);
			if (u == null) return Reply(-2);
			if (u.session.Length == 0 || q["s"] != u.session) return Reply(-9002);
			switch (q.Command)
			{
			case "leave": state.users.Remove(u.sns_uid); return Reply(1);
			case "notice_list": return NoticeList(u);
			case "mail_list": return MailList(u, q.Int("last_mail_seq"));
			case "write_score": return WriteScore(u, q);
			case "buy_jewel": u.jewel += q.Int("jewel"); return Reply(1);
			case "buy_coin": return Spend(u, 0, q.Int("use_jewel"), 0, () => u.coin += q.Int("coin"));
			case "buy_heart": return Spend(u, q.Int("use_coin"), q.Int("use_jewel"), 0, () => u.heart += q.Int("heart"));
			case "buy_character": return BuyCharacter(u, q);
			case "buy_costume": return BuyCostume(u, q);
			case "buy_item": return Spend(u, q.Int("use_coin"), q.Int("use_jewel"), 0, () => { });
			case "buy_friendship_gacha": return Spend(u, 0, 0, q.Int("use_point"), () => u.cm_friendship_gacha++);
			case "buy_coin_gacha": return Spend(u, q.Int("use_coin"), 0, 0, () => u.cm_coin_gacha++);
			case "buy_gacha_refresh": return Spend(u, q.Int("use_coin"), q.Int("use_jewel"), 0, () => { });
			case "use_item": return UseItem(u, q["item_id"], q.Int("use_qty"));
			case "send_jewel": return SendJewel(u, q);
			case "invite": u.coin += q.Int("gain_coin"); u.social_point += q.Int("gain_point"); return Reply(1);
			case "accept_heart": return AcceptHeart(u, q.Long("mail_seq"), q.Int("gain_point"));
			case "share_score":
			case "brag_score": u.social_point += q.Int("gain_point"); return Reply(1);
			case "send_heart": return SendMail(u, q, 2);
			case "send_heart_reply": return SendMail(u, q, 12);
			case "request_heart": return SendMail(u, q, 5);
			case "reward": return Reward(u, q);
			case "reward2": return Reward2(u, q);
			case "event_reward": return EventReward(u, q);
			case "change_costume": return Reply(u.costumes.Contains(q["costume_id"]) || q["costume_id"].Length == 0 ? 1 : -1);
			case "levelup_character": return LevelUp(u, q);
			case "buyuse_item": return BuyUseItem(u, q["data"]);
			case "accept_mail": return AcceptMail(u, q.Int("mail_seq"));
			case "change_member_type": u.member_type = 1; return Reply(1);
			default: return Reply(-1);
			}
		}

		JsonObject Join(Request q)
		{
			string sns = q["sns_uid"];
			if (sns.Length == 0 || !sns.All(char.IsDigit)) return Reply(-3);
			string before = q["before_sns_uid"];
			if (before.Length > 0 && before != sns && state.users.TryGetValue(before, out User guest) && guest.auth_key == q["k"] && !state.users.ContainsKey(sns))
			{
				// A guest becomes a member: the guest's record moves to the member's id.
				state.users.Remove(before);
				guest.sns_uid = sns;
				guest.auth_key = KeyFor(sns);
				guest.member_type = 1;
				state.users[sns] = guest;
				return Reply(1, new JsonObject { ["@k"] = guest.auth_key });
			}
			if (state.users.TryGetValue(sns, out User existing)) return Reply(-2, new JsonObject { ["@k"] = existing.auth_key });
			var user = new User { sns_uid = sns, auth_key = KeyFor(sns), member_type = q.Int("member_type") };
			state.users[sns] = user;
			return Reply(1, new JsonObject { ["@k"] = user.auth_key });
		}

		JsonObject Login(Request q)
		{
			User u = ByKey(q["k"]);
			if (u == null) return Reply(-2);
			u.session = Guid.NewGuid().ToString("N");
			var characters = new JsonArray();
			foreach (var c in u.characters) characters.Add(new JsonObject { ["character_id"] = "c" + c.Key.ToString("00") + "0", ["lv"] = c.Value });
			var costumes = new JsonArray();
			foreach (string c in u.costumes) costumes.Add(new JsonObject { ["costume_id"] = c });
			var items = new JsonArray();
			for (int i = 0; i < u.items.Length; i++) items.Add(new JsonObject { ["item_id"] = "i" + i.ToString("00"), ["qty"] = u.items[i] });
			return Reply(1, new JsonObject
			{
				["@k"] = "",
				["@s"] = u.session,
				["user"] = new JsonObject
				{
					["exp"] = u.exp, ["jewel"] = u.jewel, ["coin"] = u.coin, ["social_point"] = u.social_point, ["heart"] = u.heart,
					["cm_play_cnt"] = u.cm_play_cnt, ["cm_distance"] = u.cm_distance, ["cm_combo"] = u.cm_combo,
					["cm_friendship_gacha"] = u.cm_friendship_gacha, ["cm_coin_gacha"] = u.cm_coin_gacha,
					["achievement_data"] = u.achievement_data, ["cm_best_score"] = u.cm_best_score,
					["cm_max_combo"] = u.cm_max_combo, ["cm_best_combination"] = u.cm_best_combination,
				},
				["mnum"] = u.mnum,
				["mcoin"] = u.mcoin,
				["balance_data"] = state.balance_data,
				["characters"] = characters,
				["costumes"] = costumes,
				["items"] = items,
			});
		}

		NoticeState StateOf(User u, Notice n)
		{
			if (!u.notices.TryGetValue(n.notice_seq, out NoticeState s)) u.notices[n.notice_seq] = s = new NoticeState();
			return s;
		}

		JsonObject NoticeList(User u)
		{
			var list = new JsonArray();
			foreach (Notice n in state.notices)
			{
				NoticeState s = StateOf(u, n);
				list.Add(new JsonObject
				{
					["notice_seq"] = n.notice_seq, ["notice_type"] = n.notice_type,
					["img_url"] = n.img.Length == 0 ? "" : "http://127.0.0.1:" + Port + "/" + n.img, ["link"] = n.link,
					["start_ts"] = n.start_ts, ["end_ts"] = n.end_ts, ["data_json"] = n.data_json,
					["extra"] = s.extra, ["step"] = s.step,
				});
			}
			return Reply(1, new JsonObject { ["list"] = list });
		}

		JsonObject MailList(User u, int last)
		{
			var list = new JsonArray();
			foreach (Mail m in u.mails.Where(m => m.mail_seq > last).OrderBy(m => m.mail_seq))
			{
				list.Add(new JsonObject { ["mail_seq"] = m.mail_seq, ["mail_type"] = m.mail_type, ["from_sns_uid"] = m.from_sns_uid, ["msg"] = m.msg, ["create_ts"] = m.create_ts });
				u.mailListedUpTo = Math.Max(u.mailListedUpTo, m.mail_seq);
			}
			return Reply(1, new JsonObject { ["list"] = list });
		}

		JsonObject WriteScore(User u, Request q)
		{
			u.exp += q.Int("gain_exp");
			u.coin += q.Int("gain_coin");
			u.cm_play_cnt++;
			u.cm_distance += q.Int("distance");
			u.cm_combo += q.Int("combo");
			if (q["is_best"] == "1" || q.Int("score") > u.cm_best_score)
			{
				u.cm_best_score = q.Int("score");
				u.cm_max_combo = q.Int("combo");
				u.cm_best_combination = q["combination"];
			}
			return Reply(1);
		}

		/// <summary>Takes the price if the user has it and then applies the purchase; refuses otherwise.</summary>
		static JsonObject Spend(User u, int coin, int jewel, int point, Action then)
		{
			if (coin < 0 || jewel < 0 || point < 0 || u.coin < coin || u.jewel < jewel || u.social_point < point) return Reply(-1);
			u.coin -= coin; u.jewel -= jewel; u.social_point -= point;
			then();
			return Reply(1);
		}

		static int CharacterNumber(string id) { return id.Length >= 3 && int.TryParse(id.Substring(1, 2), out int n) ? n : -1; }

		JsonObject BuyCharacter(User u, Request q)
		{
			int n = CharacterNumber(q["character_id"]);
			if (n < 0 || u.characters.ContainsKey(n) && u.characters[n] > 0) return Reply(-1);
			return Spend(u, q.Int("use_coin"), q.Int("use_jewel"), 0, () => u.characters[n] = 1);
		}

		JsonObject BuyCostume(User u, Request q)
		{
			string id = q["costume_id"];
			if (id.Length < 4 || CharacterNumber(id) < 0 || u.costumes.Contains(id)) return Reply(-1);
			return Spend(u, q.Int("use_coin"), q.Int("use_jewel"), 0, () => u.costumes.Add(id));
		}

		JsonObject LevelUp(User u, Request q)
		{
			int n = CharacterNumber(q["character_id"]), lv = q.Int("lv");
			if (n < 0 || !u.characters.TryGetValue(n, out int current) || current <= 0 || lv != current + 1 || lv > 10) return Reply(-1);
			return Spend(u, q.Int("use_coin"), q.Int("use_jewel"), 0, () => u.characters[n] = lv);
		}

		static int ItemSlot(string id) { return int.TryParse(id.Substring(1), out int n) && n >= 0 && n < 10 ? n : -1; }

		static JsonObject UseItem(User u, string id, int qty)
		{
			int slot = id.Length > 1 ? ItemSlot(id) : -1;
			if (slot < 0 || qty < 0 || u.items[slot] < qty) return Reply(-1);
			u.items[slot] -= qty;
			return Reply(1);
		}

		static JsonObject BuyUseItem(User u, string data)
		{
			// data: {"heart": n, "coin": n, "iNN": qty, ...}: what a run's start spends, the items used from stock
			JsonObject use;
			try { use = JsonNode.Parse(data).AsObject(); } catch (Exception) { return Reply(-1); }
			int heart = (int?)use["heart"] ?? 0;
			var items = use.Where(p => p.Key.StartsWith("i")).Select(p => (slot: ItemSlot(p.Key), qty: (int)p.Value)).ToList();
			if (heart < 0 || u.heart < heart || items.Any(i => i.slot < 0 || i.qty < 0 || u.items[i.slot] < i.qty)) return Reply(-1);
			return Spend(u, (int?)use["coin"] ?? 0, 0, 0, () => { u.heart -= heart; foreach (var i in items) u.items[i.slot] -= i.qty; });
		}

		Mail Deliver(string to, int type, string from, string msg, string cu)
		{
			if (!state.users.TryGetValue(to, out User recipient)) return null;
			var mail = new Mail { mail_seq = state.nextMail++, mail_type = type, from_sns_uid = from, msg = msg, cu = cu, create_ts = (int)Now };
			recipient.mails.Add(mail);
			return mail;
		}

		JsonObject SendMail(User u, Request q, int type)
		{
			string[] text = { "", "", "sent you a Heart.", "", "", "asks you for a Heart.", "", "", "", "", "", "", "sent a Heart back." };
			u.social_point += q.Int("gain_point");
			Deliver(q["to_sns_uid"], type, u.sns_uid, text[type], "");
			return Reply(1);
		}

		JsonObject SendJewel(User u, Request q)
		{
			int qty = q.Int("qty");
			if (qty < 0 || u.jewel < qty) return Reply(-1);
			u.jewel -= qty;
			u.social_point += q.Int("gain_social_point");
			Deliver(q["to_sns_uid"], 3, u.sns_uid, "sent you Jewels.", "{\"jewel\":" + qty + "}");
			return Reply(1);
		}

		static JsonObject AcceptHeart(User u, long seq, int gainPoint)
		{
			List<Mail> accepted = seq > 0
				? u.mails.Where(m => m.mail_seq == seq && (m.mail_type == 2 || m.mail_type == 5 || m.mail_type == 12)).ToList()
				: u.mails.Where(m => m.mail_seq <= u.mailListedUpTo && (m.mail_type == 2 || m.mail_type == 12)).ToList();
			if (seq > 0 && accepted.Count == 0) return Reply(-1);
			foreach (Mail m in accepted) u.mails.Remove(m);
			u.heart += accepted.Count;
			u.social_point += gainPoint;
			return Reply(1);
		}

		JsonObject AcceptMail(User u, int seq)
		{
			Mail mail = u.mails.FirstOrDefault(m => m.mail_seq == seq && m.mail_type == 3);
			if (mail == null) return Reply(-1);
			u.mails.Remove(mail);
			Grant(u, mail.cu);
			return Reply(1, new JsonObject { ["@cu"] = mail.cu, ["msg_gain"] = mail.msg_gain.Length > 0 ? mail.msg_gain : "You received a gift." });
		}

		/// <summary>Adds an "@cu"-shaped reward: jewel, coin, point, heart and a list of item codes.</summary>
		static void Grant(User u, string cu)
		{
			if (string.IsNullOrEmpty(cu)) return;
			JsonObject r = JsonNode.Parse(cu).AsObject();
			if (r["jewel"] != null) u.jewel += (int)r["jewel"];
			if (r["coin"] != null) u.coin += (int)r["coin"];
			if (r["point"] != null) u.social_point += (int)r["point"];
			if (r["heart"] != null) u.heart += (int)r["heart"];
			if (r["items"] != null) GrantItems(u, (string)r["items"]);
		}

		/// <summary>Item codes: cNN0 a character, cNNx a costume, otherwise ?NN?Q adds Q of item NN.</summary>
		static void GrantItems(User u, string codes)
		{
			foreach (string code in codes.Split(',').Where(c => c.Length >= 4))
			{
				int n = CharacterNumber(code);
				if (code[0] == 'c' && code[3] == '0') { if (!u.characters.ContainsKey(n) || u.characters[n] < 1) u.characters[n] = 1; }
				else if (code[0] == 'c') { if (!u.costumes.Contains(code)) u.costumes.Add(code); }
				else if (n >= 0 && n < 10 && int.TryParse(code.Substring(4), out int qty)) u.items[n] += qty;
			}
		}

		JsonObject Reward(User u, Request q)
		{
			int type = q.Int("type"), val = q.Int("val");
			string item = q["item_id"];
			if (q.Int("reason_type") == 1)
			{
				// The daily-login popup sends the zero-based day: that day of the daily-login notice is granted.
				Notice daily = state.notices.FirstOrDefault(n => n.notice_type == 2);
				if (daily == null) return Reply(-1);
				return ClaimDay(u, daily, val + 1, DateTime.UtcNow.Ticks.ToString());
			}
			switch (type)
			{
			case 1: u.jewel += val; break;
			case 2: u.heart += val; break;
			case 3: u.coin += val; break;
			case 4:
				int slot = item.Length > 1 ? ItemSlot(item) : -1;
				if (slot < 0) return Reply(-1);
				u.items[slot] += val;
				break;
			case 5: GrantItems(u, item.Length == 3 ? item + "0" : item); break;
			case 6: GrantItems(u, item); break;
			case 7: u.social_point += val; break;
			default: return Reply(-1);
			}
			return Reply(1);
		}

		JsonObject Reward2(User u, Request q)
		{
			int extra = q.Int("extra");
			bool achievement = q.Int("reason_type") != 2 && extra > 0;
			if (achievement && u.achievements.Contains(extra)) return Reply(-1);
			Grant(u, q["data"]);
			if (achievement) u.achievements.Add(extra);
			return Reply(1);
		}

		JsonObject EventReward(User u, Request q)
		{
			Notice n = state.notices.FirstOrDefault(x => x.notice_seq == q.Int("notice_seq"));
			if (n == null) return Reply(-1);
			NoticeState s = StateOf(u, n);
			int step = q.Int("step");
			switch (n.notice_type)
			{
			case 2: return ClaimDay(u, n, step, q["extra"].Length > 0 ? q["extra"] : DateTime.UtcNow.Ticks.ToString());
			case 3:
				JsonArray steps = JsonNode.Parse(n.data_json).AsArray();
				if (step != s.step + 1 || step > steps.Count) return Delivered(1, "", "");
				s.step = step;
				return Delivered(0, GrantStep(u, steps[step - 1].AsObject()), n.msg_complete);
			default:
				if (s.claimed) return Delivered(1, "", "");
				s.claimed = true;
				Grant(u, n.data_json);
				return Delivered(0, n.data_json, n.msg_complete);
			}
		}

		/// <summary>One claim a day: the day's reward of the daily-login notice, and its step and time kept.</summary>
		JsonObject ClaimDay(User u, Notice daily, int day, string ticks)
		{
			NoticeState s = StateOf(u, daily);
			JsonArray days = JsonNode.Parse(daily.data_json).AsArray();
			bool claimedToday = s.extra.Length > 0 && new DateTime(long.Parse(s.extra), DateTimeKind.Utc).ToLocalTime().Date == DateTime.Now.Date;
			if (claimedToday || day < 1 || day > days.Count) return Delivered(1, "", "");
			s.step = day;
			s.extra = ticks;
			return Delivered(0, GrantStep(u, days[day - 1].AsObject()), daily.msg_complete);
		}

		static string GrantStep(User u, JsonObject step)
		{
			var reward = new JsonObject();
			foreach (var p in step) if (p.Key != "num") reward[p.Key] = p.Value?.DeepClone();
			string cu = reward.ToJsonString();
			Grant(u, cu);
			return cu;
		}

		static JsonObject Delivered(int mode, string cu, string message)
		{
			return Reply(1, new JsonObject { ["delivery_mode"] = mode, ["@cu"] = cu.Length > 0 ? cu : "{}", ["msg_complete"] = message });
		}

		// ------------------------------------------------------------------ for tests

		/// <summary>A user's record as JSON (null if unknown).</summary>
		internal JsonObject UserRecord(string snsUid)
		{
			lock (gate)
				return state.users.TryGetValue(snsUid, out User u) ? System.Text.Json.JsonSerializer.SerializeToNode(u, json).AsObject() : null;
		}

		/// <summary>Changes a user's record (as JSON).</summary>
		internal void EditUser(string snsUid, Action<JsonObject> edit)
		{
			lock (gate)
			{
				JsonObject record = System.Text.Json.JsonSerializer.SerializeToNode(state.users[snsUid], json).AsObject();
				edit(record);
				state.users[snsUid] = System.Text.Json.JsonSerializer.Deserialize<User>(record, json);
				Save();
			}
		}

		/// <summary>Another device logs in as this user: the session the client holds goes stale.</summary>
		internal void NewSession(string snsUid)
		{
			lock (gate) { state.users[snsUid].session = Guid.NewGuid().ToString("N"); Save(); }
		}
	}
}
