// Stand-in for the HSP SDK's ranking service (HSPRanking, HSPScore): the member's and friends' scores of HSPStandIn.MemberFile (last period) and those reported since (HSPStandIn.Reported).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HSPRanking
{
	public enum HSPRankingScope { Friends }
	public enum HSPRankingPeriod { ALLTIME, STATEMENT }

	public interface HSPLoadRankingCB { void OnRankingLoad(HSPRanking ranking, HSPResult result); }
	public interface HSPQueryScoresByScopeCB { void OnScoresReceive(HSPScore myScore, List<HSPScore> scores, HSPResult result); }
	public interface HSPReportRankingCB { void OnRankingReport(HSPResult result); }

	static Dictionary<long, string> _extraData = new Dictionary<long, string>();

	public static void LoadRanking(int gameNo, int rankingId, HSPLoadRankingCB cb)
	{
		HSPRanking ranking = new HSPRanking();
		Engine.Post(() => cb.OnRankingLoad(ranking, HSPResult.Success()));
	}

	public static void ReportRankingScore(double score, int factor, string extraData)
	{
		ReportRankingScore(score, factor, extraData, null);
	}

	public static void ReportRankingScore(double score, int factor, string extraData, HSPReportRankingCB cb)
	{
		StandInMember member = HSPStandIn.Member();
		long memberNo = member.memberNo;
		double best;
		if (!HSPStandIn.Reported.TryGetValue(memberNo, out best))
			best = member.score ?? -1;
		if (score > best)
			HSPStandIn.Reported[memberNo] = score;
		_extraData[memberNo] = extraData;
		if (cb != null)
			Engine.Post(() => cb.OnRankingReport(HSPResult.Success()));
	}

	public void QueryScoresByScope(HSPRankingScope scope, HSPRankingPeriod period, int index, int count, HSPQueryScoresByScopeCB cb)
	{
		Answer(Scores(false, null), index, count, cb);
	}

	public void QueryPreviousScoresByScope(HSPRankingScope scope, HSPRankingPeriod period, int index, int count, HSPQueryScoresByScopeCB cb)
	{
		Answer(Scores(true, null), index, count, cb);
	}

	public void QueryScoresByScopeInMembers(List<long> memberNos, HSPRankingPeriod period, int index, int count, HSPQueryScoresByScopeCB cb)
	{
		Answer(Scores(false, memberNos), index, count, cb);
	}

	static List<HSPScore> Scores(bool previous, List<long> memberNos)
	{
		StandInMember member = HSPStandIn.Member();
		Dictionary<long, double> scores = member.friends.Where(f => f.plays && f.score != null).ToDictionary(f => f.memberNo, f => f.score.Value);
		if (member.score != null)
			scores[member.memberNo] = member.score.Value;	// a long-time player's own score
		if (!previous)
		{
			foreach (KeyValuePair<long, double> reported in HSPStandIn.Reported)
			{
				if (reported.Key == member.memberNo || member.friends.Any(f => f.plays && f.memberNo == reported.Key))
					scores[reported.Key] = reported.Value;
			}
		}
		List<HSPScore> list = new List<HSPScore>();
		foreach (KeyValuePair<long, double> score in scores.OrderByDescending(s => s.Value))
		{
			if (memberNos == null || memberNos.Contains(score.Key))
			{
				string extraData;
				_extraData.TryGetValue(score.Key, out extraData);
				list.Add(new HSPScore(score.Key, score.Value, list.Count + 1, extraData ?? string.Empty));
			}
		}
		return list;
	}

	static void Answer(List<HSPScore> scores, int index, int count, HSPQueryScoresByScopeCB cb)
	{
		long memberNo = HSPStandIn.Member().memberNo;
		HSPScore myScore = scores.FirstOrDefault(s => s.GetMemberNo() == memberNo);
		List<HSPScore> page = scores.Skip(index - 1).Take(count).ToList();
		Engine.Post(() => cb.OnScoresReceive(myScore, page, HSPResult.Success()));
	}
}

public class HSPScore
{
	long _memberNo;
	double _score;
	int _grade;
	string _extraData;

	internal HSPScore(long memberNo, double score, int grade, string extraData)
	{
		_memberNo = memberNo;
		_score = score;
		_grade = grade;
		_extraData = extraData;
	}

	public long GetMemberNo() { return _memberNo; }
	public double GetScore() { return _score; }
	public int GetGrade() { return _grade; }
	public string GetExtraData() { return _extraData; }
}
