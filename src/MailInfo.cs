/*
 * Data holder for one mail entry: sequence, sender, type, texts, item id, amount, time and
 * nickname.
 */
using System;

public class MailInfo
{
	public int		mailSeq;
	public string	from;
	public int		type;
	public string	msg;
	public string	popMsg;
	public string	itemId;
	public int		val;
	public DateTime time;
	public string	nickname;
	public bool		limitTime=false;
}
