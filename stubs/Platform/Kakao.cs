// Stand-in for the Kakao SDK wrapper: the signed-in user (member number from the sign-in, and the extra
// data the game keeps with it).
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
	/// <summary>A new start of the program forgets the signed-in user.</summary>
	public static void Reset() { Instance = new KakaoLocalUser(); }
	public long sno;
	public KakaoExtraData extraData = new KakaoExtraData();
}
