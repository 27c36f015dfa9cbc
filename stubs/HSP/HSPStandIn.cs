// Stand-in settings of the HSP/LINE SDK stand-ins (not an SDK API): the member file, the server address, what was sent and reported.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

public static class HSPStandIn
{
	public static string ServerAddress;
	public static string MemberFile = Path.Combine(Path.GetDirectoryName(typeof(HSPStandIn).Assembly.Location), "HSP", "member.json");
	public static bool Paid;
	public static List<string> Sent = new List<string>();
	public static Dictionary<long, double> Reported = new Dictionary<long, double>();

	internal static StandInMember Member()
	{
		return JsonConvert.DeserializeObject<StandInMember>(File.ReadAllText(MemberFile));
	}

	internal static string NameOf(string mid)
	{
		StandInFriend friend = Member().friends.FirstOrDefault(f => f.mid == mid);
		return friend != null ? friend.name : mid;
	}

	internal static string NameOf(long memberNo)
	{
		StandInFriend friend = Member().friends.FirstOrDefault(f => f.plays && f.memberNo == memberNo);
		return friend != null ? friend.name : memberNo.ToString();
	}

	internal static string Texts(params string[] texts)
	{
		return string.Join(" / ", texts.Where(t => !string.IsNullOrEmpty(t)));
	}
}

internal class StandInMember
{
	public long memberNo;
	public string nickname;
	public string mid;
	public double? score;
	public List<StandInFriend> friends;
}

internal class StandInFriend
{
	public long memberNo;
	public string name;
	public string mid;
	public double? score;
	public bool plays;
}
