using Parse;
using UnityEngine;

/// The main menu's server login and database screen.
public class MainMenuManager : MonoBehaviour
{
	public GameObject databaseMenu;
	public GameObject uiRoot;

	/// Signs in to the cloud store; a failure opens the UI's general dialog with the server's error.
	public void LoginToServer(string username, string password)
	{
		UnityThreadHelper.EnsureHelper();
		ParseUser.LogInAsync(username, password).ContinueWith(t => {
			if (t.IsFaulted)
			{
				string error = t.Exception.InnerException.Message;
				Debug.LogWarning("Login failed: " + error);
				UnityThreadHelper.Dispatcher.Dispatch(() => {
					uiRoot.SendMessage("ShowGeneralDialog", "loginFailed");
					uiRoot.SendMessage("ShowErrorMessage", error);
				});
			}
			else
			{
				Debug.Log("Logged in as " + username);
			}
		});
	}

	public void ShowDatabaseMenu() { databaseMenu.SetActive(true); }

	public void HideDatabaseMenu() { databaseMenu.SetActive(false); }
}
