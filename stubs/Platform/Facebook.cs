// Stand-in for the Facebook SDK: a feed post is only recorded and calls back at once without an error.
using System.Collections.Generic;

namespace Facebook { internal static class NamespaceMarker { } }

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
	public string Error { get; internal set; }
	public string Text { get; internal set; } = "";
}

public static class FB
{
	public static readonly List<string> feeds = new List<string>();

	public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription, string picture,
		string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, FacebookDelegate callback)
	{
		feeds.Add(toId + ": " + linkDescription);
		callback?.Invoke(new FBResult());
	}
}
