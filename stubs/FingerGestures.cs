// Replaces the FingerGestures touch plug-in: recognisers that read the engine's finger
// positions each frame and raise taps, drags, pinches and rotations. A finger is only taken when
// FingerGestures.GlobalTouchFilter accepts it where it touches down; a gesture only begins when
// the recogniser's can-begin delegate agrees.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FingerGestures
{
	public delegate bool GlobalTouchFilterDelegate(int fingerIndex, Vector2 position);
	public static GlobalTouchFilterDelegate GlobalTouchFilter;

	/// <summary>
	/// Only Count is offered here, whereas the plug-in's finger list also lets a can-begin delegate
	/// read the fingers themselves.
	/// </summary>
	public interface IFingerList { int Count { get; } }

	internal class FingerList : IFingerList
	{
		public int Count { get; set; }
	}
}

public abstract class GestureRecognizer : MonoBehaviour
{
	public delegate bool CanBeginDelegate(GestureRecognizer gr, FingerGestures.IFingerList touches);
	CanBeginDelegate canBegin;
	protected readonly SortedDictionary<int, Vector2> touches = new SortedDictionary<int, Vector2>();
	protected readonly Dictionary<int, Vector2> downAt = new Dictionary<int, Vector2>();
	readonly HashSet<int> refused = new HashSet<int>();

	public bool IsActive { get; protected set; }
	public Vector2 Position { get; protected set; }
	public Vector2 StartPosition { get; protected set; }

	public void SetCanBeginDelegate(CanBeginDelegate d) { canBegin = d; }

	protected bool CanBegin() { return canBegin == null || canBegin(this, new FingerGestures.FingerList { Count = touches.Count }); }

	void Update()
	{
		var lifted = new List<int>();
		foreach (int i in touches.Keys.ToList()) if (!Input.fingers.ContainsKey(i)) { lifted.Add(i); touches.Remove(i); }
		refused.RemoveWhere(i => !Input.fingers.ContainsKey(i));
		int before = touches.Count + lifted.Count;
		foreach (var finger in Input.fingers)
		{
			if (touches.ContainsKey(finger.Key)) touches[finger.Key] = finger.Value;
			else if (!refused.Contains(finger.Key))
			{
				if (FingerGestures.GlobalTouchFilter != null && !FingerGestures.GlobalTouchFilter(finger.Key, finger.Value)) { refused.Add(finger.Key); continue; }
				touches[finger.Key] = finger.Value;
				downAt[finger.Key] = finger.Value;
			}
		}
		Step(before, lifted);
	}

	/// One frame: the number of fingers held before it, and the fingers lifted in it.
	protected abstract void Step(int fingersBefore, List<int> lifted);

	protected static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
}

public class TapGestureRecognizer : GestureRecognizer
{
	public event Action<TapGestureRecognizer> OnTap;
	public float maxMove = 10f;
	bool spoilt;

	protected override void Step(int fingersBefore, List<int> lifted)
	{
		if (touches.Count > 1) spoilt = true;
		foreach (var t in touches) if (Distance(t.Value, downAt[t.Key]) > maxMove) spoilt = true;
		if (touches.Count == 0 && lifted.Count == 1 && fingersBefore == 1 && !spoilt)
		{
			Position = StartPosition = downAt[lifted[0]];
			if (CanBegin() && OnTap != null) OnTap(this);
		}
		if (touches.Count == 0) spoilt = false;
	}
}

public class DragGestureRecognizer : GestureRecognizer
{
	public event Action<DragGestureRecognizer> OnDragBegin, OnDragMove, OnDragEnd;
	public float minMove = 5f;
	public Vector2 MoveDelta { get; private set; }

	protected override void Step(int fingersBefore, List<int> lifted)
	{
		if (IsActive)
		{
			if (touches.Count != 1)
			{
				IsActive = false;
				if (OnDragEnd != null) OnDragEnd(this);
				return;
			}
			Vector2 now = touches.Values.First();
			MoveDelta = now - Position;
			Position = now;
			if (MoveDelta != Vector2.zero && OnDragMove != null) OnDragMove(this);
		}
		else if (touches.Count == 1)
		{
			var t = touches.First();
			if (Distance(t.Value, downAt[t.Key]) > minMove && CanBegin())
			{
				IsActive = true;
				StartPosition = downAt[t.Key];
				Position = t.Value;
				MoveDelta = Position - StartPosition;
				if (OnDragBegin != null) OnDragBegin(this);
			}
		}
	}
}

public abstract class TwoFingerRecognizer : GestureRecognizer
{
	protected float startValue, lastValue;
	protected abstract float Measure(Vector2 a, Vector2 b);
	protected abstract float Threshold { get; }
	protected abstract void Raise(int stage, float change);

	protected override void Step(int fingersBefore, List<int> lifted)
	{
		if (touches.Count != 2)
		{
			if (IsActive) { IsActive = false; Raise(2, 0); }
			return;
		}
		Vector2 a = touches.Values.First(), b = touches.Values.Last();
		Position = new Vector2((a.x + b.x) / 2, (a.y + b.y) / 2);
		float value = Measure(a, b);
		if (fingersBefore != 2) { startValue = lastValue = value; return; }
		if (!IsActive)
		{
			if (Math.Abs(value - startValue) <= Threshold || !CanBegin()) return;
			IsActive = true;
			Raise(0, 0);
		}
		float change = value - lastValue;
		lastValue = value;
		if (change != 0) Raise(1, change);
	}
}

public class PinchGestureRecognizer : TwoFingerRecognizer
{
	public event Action<PinchGestureRecognizer> OnPinchBegin, OnPinchMove, OnPinchEnd;
	/// Change of the distance between the fingers since the last move, in screen heights.
	public float Delta { get; private set; }
	protected override float Measure(Vector2 a, Vector2 b) { return Distance(a, b) / Screen.height; }
	protected override float Threshold { get { return 5f / Screen.height; } }

	protected override void Raise(int stage, float change)
	{
		Delta = change;
		var handler = stage == 0 ? OnPinchBegin : stage == 1 ? OnPinchMove : OnPinchEnd;
		if (handler != null) handler(this);
	}
}

public class RotationGestureRecognizer : TwoFingerRecognizer
{
	public event Action<RotationGestureRecognizer> OnRotationBegin, OnRotationMove, OnRotationEnd;
	/// Turn of the line between the fingers since the last move, in degrees.
	public float RotationDelta { get; private set; }
	protected override float Measure(Vector2 a, Vector2 b) { return (float)(Math.Atan2(b.y - a.y, b.x - a.x) * 180.0 / Math.PI); }
	protected override float Threshold { get { return 3f; } }

	protected override void Raise(int stage, float change)
	{
		RotationDelta = change;
		var handler = stage == 0 ? OnRotationBegin : stage == 1 ? OnRotationMove : OnRotationEnd;
		if (handler != null) handler(this);
	}
}

public class LongPressGestureRecognizer : GestureRecognizer
{
	/// <summary>
	/// The body is empty, so this recogniser never raises anything. The plug-in's long-press
	/// recogniser reports a finger held still for a set time.
	/// </summary>
	protected override void Step(int fingersBefore, List<int> lifted) {}
}
