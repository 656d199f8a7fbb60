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
	public static KakaoLocalUser Instance { get; } = new KakaoLocalUser();
	public long sno;
	public KakaoExtraData extraData = new KakaoExtraData();
}
