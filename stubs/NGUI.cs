// Replaces the NGUI user-interface plug-in: the widgets and helpers the game touches. Nothing
// is drawn; widgets keep their text and state, tweens run over frames and report when done.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// A list with a public buffer and size, so XmlSerializer writes and reads it as two fields.
public class BetterList<T>
{
	public T[] buffer = new T[0];
	public int size;

	public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

	public void Add(T item)
	{
		if (size == buffer.Length) Array.Resize(ref buffer, Math.Max(8, buffer.Length * 2));
		buffer[size++] = item;
	}

	public bool Contains(T item) { return IndexOf(item) >= 0; }

	int IndexOf(T item)
	{
		for (int i = 0; i < size; i++) if (EqualityComparer<T>.Default.Equals(buffer[i], item)) return i;
		return -1;
	}

	public bool Remove(T item)
	{
		int i = IndexOf(item);
		if (i < 0) return false;
		RemoveAt(i);
		return true;
	}

	public void RemoveAt(int index)
	{
		size--;
		Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

	public void Clear() { size = 0; buffer = new T[0]; }

	public IEnumerator<T> GetEnumerator() { for (int i = 0; i < size; i++) yield return buffer[i]; }
}

public class UILabel : MonoBehaviour { public string text = string.Empty; }
public class UIButton : MonoBehaviour { public bool isEnabled = true; }
public class UIInput : MonoBehaviour { public string text = string.Empty; }
public class UIRoot : MonoBehaviour { public int manualHeight; }
public class UISprite : MonoBehaviour { public string spriteName; }
public class UITexture : MonoBehaviour { public Texture mainTexture; }
public class UIPanel : MonoBehaviour { public void UpdateDrawcalls() {} public void Refresh() {} }

public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scrollOffset;
	public void ResetPosition() { scrollOffset = Vector3.zero; }
}

/// Lays out the children of its object in a column, ordered by name.
public class UIGrid : MonoBehaviour
{
	public float cellHeight = 100f;

	public void Reposition()
	{
		var list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i));
		list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		for (int i = 0; i < list.Count; i++) list[i].localPosition = new Vector3(0, -i * cellHeight, 0);
	}
}

/// A checkbox or tab. It tells eventReceiver's functionName its state when it starts and at each
/// change; with a radioButtonRoot, checking it unchecks the others under that root.
public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public Transform radioButtonRoot;
	bool isCheckedValue;
	bool started;

	public bool isChecked
	{
		get { return started ? isCheckedValue : startsChecked; }
		set { Set(value); }
	}

	void Start()
	{
		isCheckedValue = !startsChecked;
		started = true;
		Set(startsChecked);
	}

	void OnClick() { if (radioButtonRoot == null || !isChecked) isChecked = !isChecked; }

	void Set(bool state)
	{
		if (!started) { startsChecked = state; return; }
		if (state == isCheckedValue) return;
		if (state && radioButtonRoot != null)
		{
			foreach (UICheckbox other in radioButtonRoot.gameObject.GetComponentsInChildren<UICheckbox>())
			{
				if (other != this && other.radioButtonRoot == radioButtonRoot) other.Set(false);
			}
		}
		isCheckedValue = state;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName)) eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
	}
}

/// Puts the text for its key, in the current language, on the label beside it.
public class UILocalize : MonoBehaviour
{
	public string key;

	public void Localize()
	{
		UILabel label = GetComponent<UILabel>();
		if (label != null) label.text = Localization.Localize(key);
	}
}

/// Texts by key from Resources/&lt;language&gt;.txt, one "key = text" a line.
public class Localization : MonoBehaviour
{
	static Localization mInstance;
	readonly Dictionary<string, string> texts = new Dictionary<string, string>();
	string language;

	public static Localization instance
	{
		get
		{
			if (mInstance == null || mInstance.gameObject == null || !mInstance.gameObject.activeInHierarchy)
			{
				var go = new GameObject("Localization");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<Localization>();
			}
			return mInstance;
		}
	}

	public string currentLanguage
	{
		get { return language; }
		set
		{
			language = value;
			texts.Clear();
			var asset = Resources.Load(value) as TextAsset;
			if (asset == null) return;
			foreach (string line in new StringReader(asset.text).ReadToEnd().Split('\n'))
			{
				int eq = line.IndexOf('=');
				if (eq > 0) texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			}
		}
	}

	public static string Localize(string key)
	{
		string text;
		return key != null && instance.texts.TryGetValue(key, out text) ? text : key;
	}
}

/// Hears clicks on its object (OnClick) and hands them to onClick.
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onClick;

	public static UIEventListener Get(GameObject go)
	{
		return go.GetComponent<UIEventListener>() ?? go.AddComponent<UIEventListener>();
	}

	void OnClick() { if (onClick != null) onClick(gameObject); }
}

public static class NGUITools
{
	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		go.layer = parent.layer;
		return go;
	}
}

/// Runs from 0 to 1 over its duration in real time, then sends callWhenFinished to eventReceiver.
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public Method method = Method.Linear;
	public float delay;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	float elapsed;

	protected static T Begin<T>(GameObject go, float duration) where T : UITweener, new()
	{
		T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
		tween.duration = duration;
		tween.elapsed = 0;
		tween.delay = 0;
		tween.method = Method.Linear;
		tween.eventReceiver = null;
		tween.callWhenFinished = null;
		tween.enabled = true;
		return tween;
	}

	void Update()
	{
		elapsed += 1f / 60f;
		float t = duration <= 0 ? 1f : Mathf.Clamp((elapsed - delay) / duration, 0f, 1f);
		Sample(t);
		if (t < 1f) return;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
	}

	protected abstract void Sample(float factor);
}

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f, alpha = 1f;

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = Begin<TweenAlpha>(go, duration);
		tween.from = tween.alpha;
		tween.to = alpha;
		return tween;
	}

	protected override void Sample(float factor) { alpha = from + (to - from) * factor; }
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition tween = Begin<TweenPosition>(go, duration);
		tween.from = go.transform.localPosition;
		tween.to = pos;
		return tween;
	}

	protected override void Sample(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

/// The camera that draws and hears the UI on a layer.
public class UICamera : MonoBehaviour
{
	public static UICamera FindCameraForLayer(int layer)
	{
		foreach (GameObject go in Engine.objects)
		{
			UICamera cam = go.GetComponent<UICamera>();
			if (cam != null && go.layer == layer && go.activeInHierarchy) return cam;
		}
		return null;
	}
}
