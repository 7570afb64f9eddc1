// Stand-in for the Unity engine (UnityEngine): game objects, components, messages and coroutines, only the
// members this project and its start call. Messages are sent by reflection, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public string name;

		public static T FindObjectOfType<T>() where T : Object
		{
			return Host.Objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
		}

		// Clones the hierarchy; references inside it are pointed at the clones, as Unity does.
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = source.Copy(parent, map);
			foreach (Component c in map.Values.OfType<Component>())
				foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object clone))
						f.SetValue(c, clone);
			copy.Send(true);
			return (T)map[original];
		}

		public static void Destroy(Object obj)
		{
			// Detaches and removes the object at once and accepts only a GameObject, since a
			// component fails the cast. Unity also destroys components and defers destruction to
			// the end of the frame.
			GameObject g = (GameObject)obj;
			g.Send(false);
			g.transform.parent = null;
			foreach (GameObject x in g.Tree(true))
				Host.Objects.Remove(x);
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		public int layer;
		public Transform transform;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			transform.gameObject = this;
			this.components.Add(transform);
			Host.Objects.Add(this);
		}

		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public T AddComponent<T>() where T : Component, new()
		{
			// Wakes nothing: Awake and OnEnable come only from Load, SetActive or Instantiate,
			// whereas Unity calls Awake at once on a component added to an active object.
			T c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}

		public void SetActive(bool value)
		{
			if (value == active)
				return;
			if (!value)
				Send(false);
			active = value;
			if (value)
				Send(true);
		}

		// Awake (once) and OnEnable, or OnDisable and the end of coroutines, to the active part of the tree.
		internal void Send(bool enable)
		{
			if (!Host.loaded || !activeInHierarchy)
				return;
			foreach (MonoBehaviour b in Tree(false).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
			{
				if (!enable)
				{
					b.Message("OnDisable");
					b.StopAllCoroutines();
					continue;
				}
				if (!b.awoken)
				{
					b.awoken = true;
					b.Message("Awake");
				}
				b.Message("OnEnable");
			}
		}

		internal List<GameObject> Tree(bool all)
		{
			List<GameObject> list = new List<GameObject> { this };
			foreach (Transform t in transform.children)
				if (all || t.gameObject.active)
					list.AddRange(t.gameObject.Tree(all));
			return list;
		}

		internal GameObject Copy(Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(name, transform.GetType()) { active = active, layer = layer };
			g.transform.parent = parent;
			map[this] = g;
			map[transform] = g.transform;
			foreach (Component c in components.Skip(1))
			{
				Component k = c.Clone();
				k.gameObject = g;
				g.components.Add(k);
				map[c] = k;
			}
			foreach (Transform child in transform.children.ToList())
				child.gameObject.Copy(g.transform, map);
			return g;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		internal virtual Component Clone()
		{
			// A shallow copy, so lists and other plain objects held in fields stay shared with the
			// original, whereas Unity's Instantiate copies serialized fields.
			return (Component)MemberwiseClone();
		}

		// What a person sees of the component on the screen; null for nothing.
		internal virtual string Show()
		{
			return null;
		}
	}

	public class Transform : Component
	{
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public int childCount => children.Count;

		public Transform GetChild(int index)
		{
			// An index out of range throws ArgumentOutOfRangeException here, which Main catches as
			// an ArgumentException; Unity throws a UnityException instead.
			return children[index];
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;

		internal override string Show()
		{
			return "size " + sizeDelta + " rotation " + localRotation;
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken, started;
		internal List<Coroutine> routines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine, owner = this };
			routines.Add(c);
			c.Step();
			return c;
		}

		public void StopAllCoroutines()
		{
			routines.Clear();
		}

		// Nothing here is ever invoked with Invoke, so there is nothing to cancel.
		public void CancelInvoke()
		{
		}

		internal void Message(string method)
		{
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try
			{
				if (m?.Invoke(this, null) is IEnumerator e)
					StartCoroutine(e);
			}
			catch (TargetInvocationException ex)
			{
				Console.Error.WriteLine(ex.InnerException);
			}
		}

		internal override Component Clone()
		{
			MonoBehaviour b = (MonoBehaviour)base.Clone();
			b.routines = new List<Coroutine>();
			b.awoken = b.started = false;
			return b;
		}
	}

	public class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		object wait;

		// null and WaitForEndOfFrame wait for the next frame, WaitForSeconds for the time, a WWW until it is done.
		internal bool Ready => wait is WWW w ? w.isDone : !(wait is WaitForSeconds s) || DateTime.UtcNow >= s.until;

		internal void Step()
		{
			try
			{
				if (routine.MoveNext())
					wait = routine.Current;
				else
					owner.routines.Remove(this);
			}
			catch (Exception e)
			{
				owner.routines.Remove(this);
				Console.Error.WriteLine(e);
			}
		}
	}

	public class WaitForSeconds
	{
		internal DateTime until;

		public WaitForSeconds(float seconds)
		{
			until = DateTime.UtcNow.AddSeconds(seconds);
		}
	}

	public class WaitForEndOfFrame
	{
	}
}
