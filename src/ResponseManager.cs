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
/// Sends responses to the other player of the room as Photon events. A reply may reuse the
/// request's table, so a copy carries the response's kind: the handlers after the replier still
/// see the request.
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
		Hashtable copy = (Hashtable)data.Clone();
		copy[RequestManager.KEY_CODE] = response;
		Manager.PhotonNetworkManager.OpRaiseEvent(EVENT_CODE, copy);
	}
}
