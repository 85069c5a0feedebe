// Stand-in for the Unity engine: Transform (position only; no rotation or scale is applied to children).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentValue;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 eulerAngles;

		public Transform parent
		{
			get { return parentValue; }
			set
			{
				Vector3 world = position;
				SetParentLocal(value);
				position = world;
			}
		}

		internal void SetParentLocal(Transform value)
		{
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = value;
			if (value != null) value.children.Add(this);
		}

		public Vector3 position
		{
			get { return parentValue == null ? localPosition : parentValue.position + localPosition; }
			set { localPosition = parentValue == null ? value : value - parentValue.position; }
		}

		public Transform root { get { return parentValue == null ? this : parentValue.root; } }

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		/// Finds a child by name, or a descendant by a path such as "TitleBar/Label".
		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				current = current.children.Find(c => c.gameObject.name == part);
				if (current == null) return null;
			}
			return current;
		}

		public Transform FindChild(string name) { return Find(name); }
	}

	public static class TransformTree
	{
		/// Every transform under a GameObject, itself first, then depth first, active or not.
		public static List<Transform> GetComponentsInChildrenAll(this GameObject go)
		{
			var list = new List<Transform> { go.transform };
			foreach (Transform child in go.transform.children) list.AddRange(child.gameObject.GetComponentsInChildrenAll());
			return list;
		}
	}
}
