// Stands in for the Facebook SDK reached through Prime31: no session until a test accepts a login; the signed-in user, the friends reply and posts are kept for tests.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class FacebookSdk
	{
		public const string EmptyFriends = "{\"data\":[]}";
		public static bool SessionValid;
		// Consumed by the next login; without it the login fails.
		public static bool AcceptNextLogin;
		// The "me/friends" reply: {"data":[{"id":..,"name":..,"picture":{"data":{"url":..}}}]}.
		public static string FriendsReply = EmptyFriends;
		public static readonly List<string> Posts = new List<string>();
		// The signed-in user, as a test logs in: the session's own id and name.
		public static string UserId, UserName;

		public static void Reset()
		{
			SessionValid = AcceptNextLogin = false;
			FriendsReply = EmptyFriends;
			UserId = UserName = null;
			Posts.Clear();
		}

		public static void Init(string appId)
		{
		}

		public static void Login(string[] permissions, Action<P31Error> done)
		{
			SessionValid |= AcceptNextLogin;
			AcceptNextLogin = false;
			done(SessionValid ? null : new P31Error("login cancelled"));
		}

		public static void RestRequest(string restMethod, string httpMethod, Dictionary<string, string> parameters, Action<P31Error, string> done)
		{
			if (!SessionValid)
			{
				done(new P31Error("no session"), null);
			}
			else if (restMethod == "me/friends")
			{
				done(null, FriendsReply);
			}
			else
			{
				done(new P31Error("unknown request " + restMethod), null);
			}
		}

		public static void Post(string kind)
		{
			Debug.Log("Facebook post: " + kind + (SessionValid ? "" : " (no session)"));
			if (SessionValid)
			{
				Posts.Add(kind);
			}
		}
	}
}
