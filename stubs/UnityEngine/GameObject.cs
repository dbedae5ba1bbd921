// Stand-in for Unity's GameObject and Transform (not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool active = true, asset, kept;
		public Transform transform { get; }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asAsset)
		{
			this.name = name;
			asset = asAsset;
			transform = new Transform();
			transform.gameObject = this;
			comps.Add(transform);
			EngineHost.all.Add(this);
		}

		internal bool IsAsset { get { return asset || transform.parent != null && transform.parent.gameObject.IsAsset; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { active = value; EngineHost.Sync(this); }

		// Among active scene objects; "a/b" looks for child b of an object a.
		public static GameObject Find(string name)
		{
			string[] p = name.TrimStart('/').Split('/', 2);
			foreach (GameObject g in EngineHost.all)
			{
				if (g.name != p[0] || g.IsAsset || !g.activeInHierarchy) continue;
				if (p.Length == 1) return g;
				Transform t = g.transform.FindChild(p[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.gameObject = this;
			comps.Add(c);
			if (c is MonoBehaviour m) EngineHost.Sync(m);
			return c;
		}

		public T GetComponent<T>() { return comps.OfType<T>().FirstOrDefault(); }
		public T[] GetComponents<T>() { return comps.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
		// Depth first from this object; inactive objects are skipped unless includeInactive.
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			found.AddRange(g.comps.OfType<T>());
			foreach (Transform t in g.transform.children) Collect(t.gameObject, includeInactive, found);
		}

		// Calls the method (private ones too) on every behaviour of an active object; with one parameter it gets value.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool got = false;
			if (activeInHierarchy)
				foreach (MonoBehaviour m in comps.OfType<MonoBehaviour>().ToArray())
				{
					var f = EngineHost.Find(m.GetType(), methodName, 1);
					if (f != null) EngineHost.Call(m, f, value);
					else if ((f = EngineHost.Find(m.GetType(), methodName, 0)) != null) EngineHost.Call(m, f);
					got |= f != null;
				}
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Transform : Component, IEnumerable
	{
		[NonSerialized] internal Transform mParent;
		[NonSerialized] internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			// The world position is only the sum of local positions up the parent chain; Unity
			// also applies each parent's rotation and scale, so the two differ once a parent is
			// scaled or turned.
			get { return mParent == null ? localPosition : mParent.position + localPosition; }
			set { localPosition = mParent == null ? value : value - mParent.position; }
		}

		// Keeps the world position, as Unity does.
		public Transform parent
		{
			get { return mParent; }
			set
			{
				Vector3 p = position;
				if (mParent != null) mParent.children.Remove(this);
				mParent = value;
				if (value != null) value.children.Add(this);
				position = p;
				EngineHost.Sync(gameObject);
			}
		}

		public Transform root { get { return mParent == null ? this : mParent.root; } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// Works only on a child: a root object has a null parent here and the call throws, while
		/// Unity also reorders root objects within their scene.
		/// </summary>
		public void SetSiblingIndex(int index) { mParent.children.Remove(this); mParent.children.Insert(index, this); }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		// A child by name, or a path of names such as "a/b".
		public Transform FindChild(string name)
		{
			Transform t = this;
			foreach (string n in name.Split('/')) if ((t = t.children.FirstOrDefault(c => c.name == n)) == null) return null;
			return t;
		}
		public Transform Find(string name) { return FindChild(name); }
	}
}
