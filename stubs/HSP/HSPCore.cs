// Stand-in for the Hangame HSP SDK core (HSPCore, HSPResult, HSPServiceProperties): login always succeeds as the member of HSPStandIn.MemberFile.
using System;
using UnityEngine;

public class HSPCore
{
	public enum HSPState { START, HSP_APP_AUTHED, PLAYABLE }

	public interface HSPLoginCB { void OnLogin(HSPResult result, bool isPlayable); }
	public interface HSPRequestMappingToAccountCB { void OnIdpIDMap(HSPResult result); }
	public interface HSPSuspendCB { void OnSuspend(HSPResult result); }

	static HSPCore _instance;
	int _gameNo;
	string _gameId;
	string _gameVersion;
	string _ticket;
	HSPState _state = HSPState.START;
	HSPServiceProperties _properties = new HSPServiceProperties();

	public static bool CreateInstance(int gameNo, string gameId, string gameVersion)
	{
		if (_instance != null)
			return false;
		_instance = new HSPCore { _gameNo = gameNo, _gameId = gameId, _gameVersion = gameVersion };
		return true;
	}

	public static HSPCore GetInstance() { return _instance; }
	public int GetGameNo() { return _gameNo; }
	public string GetGameVersion() { return _gameVersion; }
	public HSPState GetState() { return _state; }
	public string GetTicket() { return _ticket; }
	public HSPServiceProperties GetServiceProperties() { return _properties; }

	public void Login(bool manualLogin, HSPLoginCB cb)
	{
		_state = HSPState.PLAYABLE;
		_ticket = _gameId + "." + HSPStandIn.Member().memberNo + "." + Guid.NewGuid().ToString("N");
		Engine.Post(() => cb.OnLogin(HSPResult.Success(), true));
	}

	public void RequestMappingToAccount(HSPRequestMappingToAccountCB cb)
	{
		Engine.Post(() => cb.OnIdpIDMap(HSPResult.Success()));
	}

	public void Suspend(HSPSuspendCB cb)
	{
		if (cb != null)
			Engine.Post(() => cb.OnSuspend(HSPResult.Success()));
	}
}

public class HSPResult
{
	int _code;
	string _detail;

	internal HSPResult(int code, string detail)
	{
		_code = code;
		_detail = detail;
	}

	internal static HSPResult Success() { return new HSPResult(0, "success"); }

	public int GetCode() { return _code; }
	public string GetDetail() { return _detail; }
	public bool IsSuccess() { return _code == 0; }
}

public class HSPServiceProperties
{
	public enum HSPServerName { AceOfWallLite }

	public string GetServerAddress(HSPServerName name) { return HSPStandIn.ServerAddress; }
}
