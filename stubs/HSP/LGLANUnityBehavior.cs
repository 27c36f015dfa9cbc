// Stand-in for the LINE LAN SDK's Unity component (LGLANUnityBehavior): the notice/help/terms boards it would show are recorded in HSPStandIn.Sent.
using UnityEngine;

public class LGLANUnityBehavior : MonoBehaviour
{
	public static string gGameObjectName = "LGLANUnityBehavior";

	string _appId;
	string _userId;
	string _phase;

	public void initLANSDK(string appId, string userId, string phase)
	{
		_appId = appId;
		_userId = userId;
		_phase = phase;
	}

	public void showBoard(string boardId)
	{
		showBoardWithTermsId(boardId, null, null);
	}

	public void showBoardWithTermsId(string boardId, string termsId, string title)
	{
		HSPStandIn.Sent.Add("LAN board " + HSPStandIn.Texts(boardId, termsId, title) + " (" + _appId + ", member " + _userId + ", " + _phase + ")");
	}
}
