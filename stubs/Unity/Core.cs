// Stand-in for UnityEngine's Object, GameObject, Component, Behaviour, MonoBehaviour and Transform
// (the engine is not here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Base of everything the engine owns. A destroyed object compares equal to null.</summary>
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		internal virtual bool IsDestroyed { get { return destroyed; } }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.IsDestroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static implicit operator bool(Object o) => !IsNull(o);

		public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);

		public override int GetHashCode() => base.GetHashCode();

		public override string ToString() => name + " (" + GetType().FullName + ")";

		/// <summary>
		/// Unity copies any object it is given. This stub throws ArgumentException unless the
		/// original is a prefab registered with Engine.RegisterPrefab, and it builds the clone
		/// afresh with the prefab's maker instead of copying it.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject prefab = original as GameObject;
			if (prefab == null || prefab.maker == null)
				throw new ArgumentException("Instantiate: only host-registered prefabs can be cloned, not " + original);
			GameObject clone = prefab.maker();
			clone.name = prefab.name + "(Clone)";
			return clone;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject clone = (GameObject)Instantiate(original);
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		/// <summary>Destroyed at the end of the frame; OnDestroy runs then.</summary>
		public static void Destroy(Object obj)
		{
			if (obj && !(obj is GameObject go && go.isAsset))
				Engine.pendingDestroy.Add(obj);
		}

		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			if (go != null) go.keepOnLoad = true;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset, keepOnLoad;
		internal Func<GameObject> maker;
		bool active = true;

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			isAsset = asset;
			transform = new Transform();
			Attach(transform);
			if (!asset) Engine.objects.Add(this);
		}

		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted here, whereas Unity throws for a tag that is not defined.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.active) return false;
				return !isAsset;
			}
		}

		/// <summary>
		/// This only sets the flag; no OnEnable or OnDisable runs, as they would in Unity.
		/// </summary>
		public void SetActive(bool value) => active = value;

		public Collider collider { get { return GetComponent<Collider>(); } }

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>
		/// Awake runs at once even on an inactive object, where Unity waits until the object is
		/// active. OnEnable is never called.
		/// </summary>
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb)
			{
				mb.addedFrame = Engine.frame;
				Engine.CallMessage(mb, "Awake");
			}
			return c;
		}

		void Attach(Component c)
		{
			c.owner = this;
			components.Add(c);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t) return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		/// <summary>
		/// Unity's parameterless overloads skip inactive children. These don't, so a component on
		/// an inactive child can be returned.
		/// </summary>
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		/// <summary>Self first, then depth-first in child order; inactive children included.</summary>
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			foreach (GameObject go in SelfAndDescendants())
				foreach (Component c in go.components)
					if (c is T t) found.Add(t);
			return found.ToArray();
		}

		internal List<GameObject> SelfAndDescendants()
		{
			List<GameObject> list = new List<GameObject>();
			Collect(transform, list);
			return list;
		}

		static void Collect(Transform t, List<GameObject> list)
		{
			list.Add(t.gameObject);
			foreach (Transform child in t.children) Collect(child, list);
		}

		public void SendMessage(string methodName) => Send(methodName, null, false);

		public void SendMessage(string methodName, object value) => Send(methodName, value, true);

		/// <summary>Calls the method on every MonoBehaviour of this object, whatever its access.</summary>
		void Send(string methodName, object value, bool hasValue)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				if (!(c is MonoBehaviour mb)) continue;
				Type type = mb.GetType();
				MethodInfo m = hasValue
					? Engine.FindMethod(type, methodName, 1) ?? Engine.FindMethod(type, methodName, 0)
					: Engine.FindMethod(type, methodName, 0) ?? Engine.FindMethod(type, methodName, 1);
				if (m == null) continue;
				received = true;
				object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
				Engine.Run(mb, m, args);
			}
			if (!received)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.objects)
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>
		/// An undefined tag gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject go in Engine.objects)
				if (go.tag == tag && go.activeInHierarchy) found.Add(go);
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }

		public override string name
		{
			get { return owner.name; }
			set { owner.name = value; }
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		internal override bool IsDestroyed { get { return destroyed || owner == null || owner.destroyed; } }

		public Collider collider { get { return owner.collider; } }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal int addedFrame;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine co = new Coroutine(this, routine, null);
			Engine.Advance(co);
			if (!co.done) Engine.coroutines.Add(co);
			return co;
		}

		public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

		/// <summary>Finds a method returning IEnumerator by name, whatever its access.</summary>
		public Coroutine StartCoroutine(string methodName, object value)
		{
			Type type = GetType();
			MethodInfo m = Engine.FindMethod(type, methodName, value == null ? 0 : 1) ?? Engine.FindMethod(type, methodName, value == null ? 1 : 0);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started on " + type.Name);
				return null;
			}
			IEnumerator routine = Engine.Run(this, m, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
			if (routine == null) return null;
			Coroutine co = StartCoroutine(routine);
			co.methodName = methodName;
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in Engine.coroutines)
				if (co.owner == this && co.methodName == methodName) co.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Engine.coroutines)
				if (co.owner == this) co.done = true;
		}
	}

	/// <summary>Position and children. World position is the sum of local positions up the chain.</summary>
	public class Transform : Component, IEnumerable
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Quaternion rotation { get; set; } = Quaternion.identity;

		/// <summary>
		/// Unlike Unity, the parent's rotation and scale are ignored. A parent at (1,0,0) with
		/// localPosition (0,2,0) gives a position of (1,2,0).
		/// </summary>
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		/// <summary>Setting it keeps localPosition as it is; the child goes last among its siblings.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			// Unity's setter keeps the world position and recomputes localPosition. This one keeps
			// localPosition, so the object can move.
			set
			{
				if (ReferenceEquals(value, parentTransform)) return;
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentTransform != null) t = t.parentTransform;
				return t;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) => children[index];

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
	}
}
