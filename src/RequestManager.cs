using UnityEngine;
using System.Collections;

public enum CustomRequest
{
	PVPProfile,
	SendStartGame,
	StartSetup,
	StartGameReady,
	GameEnd,
	Retry
}

/// <summary>
/// Keys of the lobby messages' tables.
/// </summary>
public static class ParamKeyLobby
{
	public const int ReturnBool = 0;
	public const int PVPProfile = 3;
}

/// <summary>
/// Keys of the game-end request's table.
/// </summary>
public static class ParamKeyGameEnd
{
	public const int PlayerWinLose = 0;
	public const int PVPAwardPoint = 1;
}

/// <summary>
/// Key of the retry request's table.
/// </summary>
public static class ParamKeyRetry
{
	public const int Retry = 0;
}

/// <summary>
/// Sends requests to the other player of the room as Photon events. The table carries the
/// request's kind under KEY_CODE beside the sender's own keys.
/// </summary>
public class RequestManager : MonoBehaviour
{
	public const byte EVENT_CODE = 1;
	public const string KEY_CODE = "Code";

	public bool CheckCustomRequestCode(CustomRequest request, Hashtable evData)
	{
		return request.Equals(evData[KEY_CODE]);
	}

	public void SendRequestPVPProfile(Hashtable data)
	{
		Send(CustomRequest.PVPProfile, data);
	}

	public void SendRequestStartGame(Hashtable data)
	{
		Send(CustomRequest.SendStartGame, data);
	}

	public void SendRequestStartSetup(Hashtable data)
	{
		Send(CustomRequest.StartSetup, data);
	}

	public void SendStartGameReady(Hashtable data)
	{
		Send(CustomRequest.StartGameReady, data);
	}

	public void SendRequestGameEnd(Hashtable data)
	{
		Send(CustomRequest.GameEnd, data);
	}

	private void Send(CustomRequest request, Hashtable data)
	{
		data[KEY_CODE] = request;
		Manager.PhotonNetworkManager.OpRaiseEvent(EVENT_CODE, data);
	}
}
