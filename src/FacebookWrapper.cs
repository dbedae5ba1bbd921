/*
 * Forwards sign-in, REST and post calls to FacebookSdk; the login and REST callbacks only queue a
 * named answer, which Update later broadcasts, so results reach receivers from the frame loop
 * rather than inside the SDK callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

/// <summary>
/// Facebook sign-in, a component of the Manager object. Each answer is sent on the next frame, by
/// method name, to every object in the scene: FacebookLoginSuccess, FacebookLoginFailed(P31Error),
/// FacebookReceivedCustomRequest(object) and FacebookCustomRequestFailed(P31Error).
/// </summary>
public class FacebookWrapper : MonoBehaviour
{
	/// <summary>
	/// Queued answers, each a receiver method name and its argument (null for a login success).
	/// </summary>
	private List<KeyValuePair<string, object>> answers = new List<KeyValuePair<string, object>>();

	public void Init(string appId)
	{
		FacebookSdk.Init(appId);
	}

	public bool IsSessionValid()
	{
		return FacebookSdk.SessionValid;
	}

	/// <summary>
	/// The signed-in player's own id and name.
	/// </summary>
	public string UserId
	{
		get { return FacebookSdk.UserId; }
	}

	public string UserName
	{
		get { return FacebookSdk.UserName; }
	}

	public void LoginWithRequestedPermissions(string[] permissions)
	{
		FacebookSdk.Login(permissions, delegate(P31Error error)
		{
			if (error == null)
			{
				Answer("FacebookLoginSuccess", null);
			}
			else
			{
				Answer("FacebookLoginFailed", error);
			}
		});
	}

	public void RestRequest(string restMethod, string httpMethod, Dictionary<string, string> parameters)
	{
		FacebookSdk.RestRequest(restMethod, httpMethod, parameters, delegate(P31Error error, string result)
		{
			if (error == null)
			{
				Answer("FacebookReceivedCustomRequest", result);
			}
			else
			{
				Answer("FacebookCustomRequestFailed", error);
			}
		});
	}

	public void PostFeed()
	{
		FacebookSdk.Post("feed");
	}

	public void PostAppRequest()
	{
		FacebookSdk.Post("apprequest");
	}

	private void Answer(string methodName, object value)
	{
		answers.Add(new KeyValuePair<string, object>(methodName, value));
	}

	private void Update()
	{
		if (answers.Count == 0)
		{
			return;
		}

		// Swapped out before sending, so an answer queued during delivery waits for the next
		// Update instead of changing the list being read.
		List<KeyValuePair<string, object>> due = answers;
		answers = new List<KeyValuePair<string, object>>();

		// A set, so an object with several MonoBehaviours gets each message once; inactive objects
		// are not found.
		HashSet<GameObject> receivers = new HashSet<GameObject>();
		foreach (MonoBehaviour behaviour in FindObjectsOfType(typeof(MonoBehaviour)))
		{
			receivers.Add(behaviour.gameObject);
		}

		foreach (KeyValuePair<string, object> answer in due)
		{
			foreach (GameObject receiver in receivers)
			{
				// Objects without a matching method ignore the message without an error.
				receiver.SendMessage(answer.Key, answer.Value, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
