using Parse;

/// The state of the cloud save: whether the store is there, and the player's record in it.
public class ParseStatus
{
	static ParseStatus instance;
	public static ParseStatus Instance { get { return instance ?? (instance = new ParseStatus()); } }

	public bool parseAvailable;
	public ParseObject playerSaveParseObject;
	public string playerKey;

	ParseStatus()
	{
		parseAvailable = ParseClient.Initialize();
	}
}
