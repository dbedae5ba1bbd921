// Stand-in for Unity's Object, Component and Behaviour, with Instantiate and Destroy (not the real engine).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool dead;
		string mName;
		public virtual string name { get { return mName; } set { mName = value; } }

		public static implicit operator bool(Object exists) { return !ReferenceEquals(exists, null) && !exists.dead; }
		public static bool operator ==(Object x, Object y) { return !x || !y ? !x && !y : ReferenceEquals(x, y); }
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static void Destroy(Object obj) { if (obj) EngineHost.doomed.Add(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			// Unity applies this only to root objects and warns on a child; this stub walks up to
			// the root and keeps that whole hierarchy.
			Transform t = (target as GameObject ?? (target as Component).gameObject).transform;
			while (t.parent != null) t = t.parent;
			t.gameObject.kept = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectsOfType(typeof(T)).FirstOrDefault(); }

		// The array's element type is the asked type, so `as AudioListener[]` works on it.
		public static Object[] FindObjectsOfType(Type type)
		{
			// Only components are searched, so asking for GameObject gives an empty array, whereas
			// Unity returns the active game objects.
			Object[] found = EngineHost.all.Where(g => !g.IsAsset && g.activeInHierarchy).SelectMany(g => g.comps).Where(type.IsInstanceOfType).ToArray();
			Array a = Array.CreateInstance(type, found.Length);
			Array.Copy(found, a, found.Length);
			return (Object[])a;
		}

		// A deep copy of the object's hierarchy; fields pointing into it point at the copies.
		public static Object Instantiate(Object original)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) return (Object)original.MemberwiseClone();
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject root = Clone(src, null, map);
			root.name = src.name + "(Clone)";
			// Unity copies only serialized fields; this stub copies every instance field that is
			// neither NonSerialized nor a delegate, private ones included.
			foreach (KeyValuePair<object, object> p in map)
				if (p.Key is Component)
					for (Type t = p.Key.GetType(); t != typeof(Object); t = t.BaseType)
						foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
							if (!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(p.Value, Remap(f.GetValue(p.Key), map));
			foreach (object o in map.Values) if (o is GameObject g) g.asset = false;
			root.transform.localPosition = src.transform.position;
			EngineHost.Sync(root);
			return (Object)map[original];
		}

		static GameObject Clone(GameObject g, Transform parent, Dictionary<object, object> map)
		{
			GameObject n = new GameObject(g.name, true);
			n.active = g.active;
			map[g] = n; map[g.transform] = n.transform;
			if (parent != null) { n.transform.mParent = parent; parent.children.Add(n.transform); }
			foreach (Component c in g.comps)
				if (!(c is Transform)) { Component k = (Component)Activator.CreateInstance(c.GetType(), true); k.gameObject = n; n.comps.Add(k); map[c] = k; }
			foreach (Transform t in g.transform.children) Clone(t.gameObject, n.transform, map);
			return n;
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v is Object) return map.TryGetValue(v, out object r) ? r : v;
			if (v is Array a && a.Rank == 1)
			{
				Array b = (Array)a.Clone();
				for (int i = 0; i < a.Length; i++) b.SetValue(Remap(a.GetValue(i), map), i);
				return b;
			}
			if (v is IList l && v.GetType().IsGenericType)
			{
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) n.Add(Remap(x, map));
				return n;
			}
			return v;
		}
	}

	public class Component : Object
	{
		[NonSerialized] GameObject mGameObject;
		public GameObject gameObject { get { return mGameObject; } internal set { mGameObject = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type)
		{
			return gameObject.comps.FirstOrDefault(c => { for (Type t = c.GetType(); t != null; t = t.BaseType) if (t.Name == type) return true; return false; });
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool mEnabled = true;
		public bool enabled { get { return mEnabled; } set { mEnabled = value; if (this is MonoBehaviour m) EngineHost.Sync(m); } }
	}
}
