using UnityEngine;
using System.Collections;

public enum CustomResponse
{
	PVPProfile,
	StartGame,
	StartSetup,
	StartGameReady
}

/// <summary>
/// Sends responses to the other player of the room as Photon events. The response's kind
/// replaces the request's under RequestManager.KEY_CODE, since a reply may reuse the request's
/// table.
/// </summary>
public class ResponseManager : MonoBehaviour
{
	public const byte EVENT_CODE = 2;

	public bool CheckCustomResponseCode(CustomResponse response, Hashtable evData)
	{
		return response.Equals(evData[RequestManager.KEY_CODE]);
	}

	public void SendResponsePVPProfile(Hashtable data)
	{
		Send(CustomResponse.PVPProfile, data);
	}

	public void SendResponseStartGame(Hashtable data)
	{
		Send(CustomResponse.StartGame, data);
	}

	public void SendResponseStartSetup(Hashtable data)
	{
		Send(CustomResponse.StartSetup, data);
	}

	public void SendResponseGameReady(Hashtable data)
	{
		Send(CustomResponse.StartGameReady, data);
	}

	private void Send(CustomResponse response, Hashtable data)
	{
		data[RequestManager.KEY_CODE] = response;
		Manager.PhotonNetworkManager.OpRaiseEvent(EVENT_CODE, data);
	}
}
