// Stand-in for the HSP SDK's LINE, profile and push services (HSPLine, HSPMyProfile, HSPMessage): answers from HSPStandIn.MemberFile, records what is sent in HSPStandIn.Sent.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HSPLine
{
	public interface HSPQueryLineFriendsCB { void OnFriendsReceive(List<HSPLineProfile> lineFriends, int totalLineFriendCount, HSPResult result); }
	public interface HSPSendAppLinkMessageCB { void OnMessageSend(HSPResult result); }
	public interface HSPRegisterLineTimelineActivityCB { void OnLineTimelineActivityRegistered(HSPResult result); }

	public class HSPLineProfile
	{
		StandInFriend _friend;

		internal HSPLineProfile(StandInFriend friend) { _friend = friend; }

		public string GetDisplayName() { return _friend.name; }
		public long GetMemberNo() { return _friend.plays ? _friend.memberNo : -1L; }
		public string GetMid() { return _friend.mid; }
		public string GetPhotoUrl(bool small) { return string.Empty; }
	}

	public static bool IsAccountAuthorized()
	{
		return HSPCore.GetInstance() != null && HSPCore.GetInstance().GetState() == HSPCore.HSPState.PLAYABLE;
	}

	public static void QueryLineFriends(int offset, int count, HSPQueryLineFriendsCB cb)
	{
		List<StandInFriend> friends = HSPStandIn.Member().friends;
		List<HSPLineProfile> page = friends.Skip(offset).Take(count).Select(f => new HSPLineProfile(f)).ToList();
		Engine.Post(() => cb.OnFriendsReceive(page, friends.Count, HSPResult.Success()));
	}

	public static void SendAppLinkMessageWithMid(List<string> receiverMids, string message, string subText, string altText, string linkText, string iosParam, string androidParam, string webParam, HSPSendAppLinkMessageCB cb)
	{
		HSPStandIn.Sent.Add("LINE message to " + string.Join(", ", receiverMids.Select(HSPStandIn.NameOf)) + ": " + HSPStandIn.Texts(message, subText, altText, linkText));
		if (cb != null)
			Engine.Post(() => cb.OnMessageSend(HSPResult.Success()));
	}

	public static void RegisterLineTimelineActivity(long activityType, List<long> targetMemberNos, Dictionary<string, string> args, string title, string text, string subText, string s4, string s5, string s6, string s7, string imageUrl, int imageWidth, int imageHeight, HSPRegisterLineTimelineActivityCB cb)
	{
		string targets = targetMemberNos.Count > 0 ? " to " + string.Join(", ", targetMemberNos.Select(HSPStandIn.NameOf)) : string.Empty;
		HSPStandIn.Sent.Add("LINE timeline " + activityType + targets + ": " + HSPStandIn.Texts(title, text, subText, string.Join(", ", args.Values), imageUrl));
		if (cb != null)
			Engine.Post(() => cb.OnLineTimelineActivityRegistered(HSPResult.Success()));
	}
}

public class HSPMyProfile
{
	public interface HSPLoadMyProfileCB { void OnMyProfileLoad(HSPMyProfile myProfile, HSPResult result); }

	StandInMember _member;

	HSPMyProfile(StandInMember member) { _member = member; }

	public long GetMemberNo() { return _member.memberNo; }
	public string GetNickname() { return _member.nickname; }
	public string GetProfileImageURL(bool small) { return string.Empty; }

	public static void LoadMyProfile(HSPLoadMyProfileCB cb)
	{
		HSPMyProfile profile = new HSPMyProfile(HSPStandIn.Member());
		Engine.Post(() => cb.OnMyProfileLoad(profile, HSPResult.Success()));
	}
}

public class HSPMessage
{
	public interface HSPSendPushNotificationCB { void OnPushNotificationSend(HSPResult result); }
	public interface HSPSetPushNotificationCB { void OnPushNotificationSet(HSPResult result); }

	static bool _enablePush = true;

	public static bool IsEnablePushNotification() { return _enablePush; }

	public static void SetPushNotification(bool enable, HSPSetPushNotificationCB cb)
	{
		_enablePush = enable;
		Engine.Post(() => cb.OnPushNotificationSet(HSPResult.Success()));
	}

	public static void SendPushNotification(long memberNo, string message, Dictionary<string, string> data, HSPSendPushNotificationCB cb)
	{
		HSPStandIn.Sent.Add("push to " + HSPStandIn.NameOf(memberNo) + ": " + message);
		Engine.Post(() => cb.OnPushNotificationSend(HSPResult.Success()));
	}
}
