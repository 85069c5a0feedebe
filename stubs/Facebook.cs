// Stand-in for the Facebook sign-in plug-in (Prime31). No sign-in service can be reached here:
// the account this device is signed in to comes from the setting TCT_FACEBOOK_ACCOUNT as
// "id:name"; with none set, login fails.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public enum HTTPVerb { GET, POST, PUT, DELETE }
}

public class Facebook
{
	static readonly Facebook facebook = new Facebook();
	public static Facebook instance { get { return facebook; } }
	string[] account;

	/// Signs in; the result is an access token, or an error.
	public void login(Action<string> onLoggedIn, Action<string> onFailed)
	{
		string setting = Environment.GetEnvironmentVariable("TCT_FACEBOOK_ACCOUNT");
		if (string.IsNullOrEmpty(setting) || !setting.Contains(":"))
		{
			account = null;
			onFailed("no account is signed in on this device");
			return;
		}
		account = setting.Split(new[] { ':' }, 2);
		onLoggedIn("token-" + account[0]);
	}

	/// Answers "me" requests with the signed-in account's id and name.
	public void graphRequest(string graphPath, Prime31.HTTPVerb verb, Action<string, object> completionHandler)
	{
		if (account == null) completionHandler("not signed in", null);
		else if (!graphPath.StartsWith("me")) completionHandler("unsupported request " + graphPath, null);
		else completionHandler(null, new Dictionary<string, object> { { "id", account[0] }, { "name", account[1] } });
	}
}
