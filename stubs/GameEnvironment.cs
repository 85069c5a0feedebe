// Replaces the scene-transition plug-in: GameEnvironment.Instance.SceneManager loads a level
// through the engine, with the transition prefab it was given (nothing is drawn for it).
using UnityEngine;

public class GameEnvironment
{
	public class SceneTransitions
	{
		public string TransitionPrefab;

		public void LoadLevel(string levelName)
		{
			Debug.Log("Transition " + TransitionPrefab + " to " + levelName);
			Application.LoadLevel(levelName);
		}
	}

	static readonly GameEnvironment instance = new GameEnvironment();
	public static GameEnvironment Instance { get { return instance; } }
	public readonly SceneTransitions SceneManager = new SceneTransitions();
}
