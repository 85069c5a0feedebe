// Replaces the Messenger event-broadcast plug-in: listeners by event name. In the default
// REQUIRE_LISTENER mode a broadcast nobody listens to throws; DONT_REQUIRE_LISTENER does nothing.
using System;
using System.Collections.Generic;

public enum MessengerMode { DONT_REQUIRE_LISTENER, REQUIRE_LISTENER }

public class BroadcastException : Exception
{
	public BroadcastException(string message) : base(message) {}
}

internal static class MessengerTable
{
	internal static readonly Dictionary<string, Delegate> listeners = new Dictionary<string, Delegate>();

	internal static void Add(string eventType, Delegate listener)
	{
		listeners.TryGetValue(eventType, out Delegate current);
		// When a listener's signature differs from those already under the name, Delegate.Combine
		// throws ArgumentException. The Messenger script throws its own ListenerException in that
		// case.
		listeners[eventType] = Delegate.Combine(current, listener);
	}

	internal static void Remove(string eventType, Delegate listener)
	{
		// Removing from a name that has no listeners does nothing here, while the Messenger script
		// throws a ListenerException.
		if (!listeners.TryGetValue(eventType, out Delegate current)) return;
		Delegate rest = Delegate.Remove(current, listener);
		if (rest == null) listeners.Remove(eventType);
		else listeners[eventType] = rest;
	}

	internal static T Get<T>(string eventType, MessengerMode mode) where T : class
	{
		if (!listeners.TryGetValue(eventType, out Delegate d))
		{
			if (mode == MessengerMode.REQUIRE_LISTENER) throw new BroadcastException("Broadcasting message \"" + eventType + "\" but no listener found.");
			return null;
		}
		var typed = d as T;
		if (typed == null) throw new BroadcastException("Broadcasting message \"" + eventType + "\" but listeners have a different signature.");
		return typed;
	}
}

public static class Messenger
{
	public static void AddListener(string eventType, Action handler) { MessengerTable.Add(eventType, handler); }
	public static void RemoveListener(string eventType, Action handler) { MessengerTable.Remove(eventType, handler); }
	public static void Broadcast(string eventType) { Broadcast(eventType, MessengerMode.REQUIRE_LISTENER); }
	public static void Broadcast(string eventType, MessengerMode mode)
	{
		var callback = MessengerTable.Get<Action>(eventType, mode);
		if (callback != null) callback();
	}
}

public static class Messenger<T>
{
	public static void AddListener(string eventType, Action<T> handler) { MessengerTable.Add(eventType, handler); }
	public static void RemoveListener(string eventType, Action<T> handler) { MessengerTable.Remove(eventType, handler); }
	public static void Broadcast(string eventType, T arg1) { Broadcast(eventType, arg1, MessengerMode.REQUIRE_LISTENER); }
	public static void Broadcast(string eventType, T arg1, MessengerMode mode)
	{
		var callback = MessengerTable.Get<Action<T>>(eventType, mode);
		if (callback != null) callback(arg1);
	}
}

public static class Messenger<T, U>
{
	public static void AddListener(string eventType, Action<T, U> handler) { MessengerTable.Add(eventType, handler); }
	public static void RemoveListener(string eventType, Action<T, U> handler) { MessengerTable.Remove(eventType, handler); }
	public static void Broadcast(string eventType, T arg1, U arg2) { Broadcast(eventType, arg1, arg2, MessengerMode.REQUIRE_LISTENER); }
	public static void Broadcast(string eventType, T arg1, U arg2, MessengerMode mode)
	{
		var callback = MessengerTable.Get<Action<T, U>>(eventType, mode);
		if (callback != null) callback(arg1, arg2);
	}
}
