/// <summary>
/// One step of an event notice: the invites it needs (invite events) and its reward, one of jewel, coin,
/// point, heart or item codes.
/// </summary>
public class InviteEventInfo
{
	public int num;
	public int jewel;
	public int coin;
	public int point;
	public int heart;
	public string items = string.Empty;
}
