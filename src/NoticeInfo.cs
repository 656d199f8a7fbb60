/*
 * Data holder for one notice: sequence, type, status, message texts, image, link, time-range
 * strings and raw JSON.
 */
using System;

public class NoticeInfo {
	public int 		notice_seq, notice_type, status;
	public string 	msg_complete, msg_inbox, msg_gain, img_url, link;
	public string 	start_ts, end_ts;
	public string 	jsonData;
	public DateTime createDate;
	public string	extraStr;
	public int		step;
}
