// Replaces the UnityThreadHelper plug-in: actions dispatched from any thread run on the main
// thread in the next frame, from a helper object that lives across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityThreadHelper : MonoBehaviour
{
	public class ActionDispatcher
	{
		internal readonly Queue<Action> queue = new Queue<Action>();
		public void Dispatch(Action action) { lock (queue) queue.Enqueue(action); }
	}

	static UnityThreadHelper instance;
	static readonly ActionDispatcher dispatcher = new ActionDispatcher();

	public static ActionDispatcher Dispatcher { get { EnsureHelper(); return dispatcher; } }

	public static void EnsureHelper()
	{
		if (instance != null && !instance.destroyedHelper) return;
		var go = new GameObject("[UnityThreadHelper]");
		instance = go.AddComponent<UnityThreadHelper>();
		DontDestroyOnLoad(go);
	}

	bool destroyedHelper;
	void OnDestroy() { destroyedHelper = true; }

	void Update()
	{
		Action[] actions;
		lock (dispatcher.queue) { actions = dispatcher.queue.ToArray(); dispatcher.queue.Clear(); }
		foreach (Action action in actions) action();
	}
}
