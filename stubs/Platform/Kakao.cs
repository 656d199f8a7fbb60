// Stand-in for the Kakao SDK wrapper: the signed-in user (member number from the sign-in, and the extra
// data the game keeps with it) and the friends list, read from kakao.json in the data folder (written
// with a few users the first time). Friends with the game make the app-friends list (the player
// included), the others the invite list. Messages are only recorded.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using StandIn;

public class KakaoExtraData
{
	public string userId = "";
	public string nickname = "";
	public string profileImageUrl = "";
	public string myCharName = "";
	public string combineChar = "";
	public bool rejectHeart;
	public int bestScore;
	public int bestCombo;
	public int bestDistance;
}

public class KakaoLocalUser
{
	public static KakaoLocalUser Instance { get; private set; } = new KakaoLocalUser();
	/// <summary>A new start of the program forgets the signed-in user and the friends.</summary>
	public static void Reset() { Instance = new KakaoLocalUser(); KakaoFriends.Reset(); }
	public long sno;
	public KakaoExtraData extraData = new KakaoExtraData();
}

public class KakaoFriends
{
	public class Friend
	{
		public long sno;
		public string userid = "";
		public int score;
		public long sendHeartTimeTick;
		public long requestHeartTimeTick;
		public long inviteTimeTick;
		public KakaoExtraData extraData = new KakaoExtraData();
	}

	sealed class Member { public long sno { get; set; } public string nickname { get; set; } public bool app { get; set; } }

	public static KakaoFriends Instance { get; private set; } = new KakaoFriends();
	internal static void Reset() { Instance = new KakaoFriends(); }

	public List<Friend> appFriends = new List<Friend>();
	public List<Friend> inviteFriends = new List<Friend>();
	public List<Friend> worldFriend = new List<Friend>();
	public List<Friend> requestHeartFriends = new List<Friend>();
	public readonly List<string> sentMessages = new List<string>();

	/// <summary>Reads the friends of the signed-in member (everyone else in kakao.json) and the member's own nickname.</summary>
	public void LoadFriends(long mySno)
	{
		string file = Path.Combine(Settings.DataFolder, "kakao.json");
		if (!File.Exists(file))
			File.WriteAllText(file, JsonSerializer.Serialize(new[]
			{
				new Member { sno = 100001, nickname = "Player", app = true }, new Member { sno = 100002, nickname = "Mina", app = true },
				new Member { sno = 100003, nickname = "Joon", app = true }, new Member { sno = 200001, nickname = "Sora", app = false },
				new Member { sno = 200002, nickname = "Hana", app = false },
			}));
		List<Member> members = JsonSerializer.Deserialize<List<Member>>(File.ReadAllText(file));
		Member me = members.FirstOrDefault(m => m.sno == mySno);
		KakaoLocalUser.Instance.extraData.nickname = me != null ? me.nickname : "Player" + mySno;
		KakaoLocalUser.Instance.extraData.userId = "k" + mySno;
		appFriends = new List<Friend> { Of(new Member { sno = mySno, nickname = KakaoLocalUser.Instance.extraData.nickname, app = true }) };
		appFriends.AddRange(members.Where(m => m.app && m.sno != mySno).Select(Of));
		inviteFriends = members.Where(m => !m.app).Select(Of).ToList();
	}

	static Friend Of(Member m)
	{
		return new Friend { sno = m.sno, userid = "k" + m.sno, extraData = new KakaoExtraData { userId = "k" + m.sno, nickname = m.nickname } };
	}

	public Friend getFriendData(bool isWorld, int index) { return (isWorld ? worldFriend : appFriends)[index]; }

	public void SendMessage(string userId, string message, Action<string> onComplete, Action<string, string, string> onError)
	{
		sentMessages.Add(userId + ": " + message);
		onComplete?.Invoke(userId);
	}

	public void SendInviteMessage(int index, string nickname, Action<int> onComplete, Action<string, string, int> onError)
	{
		sentMessages.Add(inviteFriends[index].userid + ": invited by " + nickname);
		onComplete?.Invoke(index);
	}
}
