// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour with its coroutines (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
// CustomYieldInstruction, AsyncOperation). Objects keep real state: names, active flags, component lists,
// the transform hierarchy; GameObject.Find finds live active objects; Destroy removes them.
//
// Host API: call MonoBehaviour.StepCoroutines() once a frame (after Update, after setting Time) to run one
// step of every running coroutine, as Unity does. StartCoroutine runs the first step at once.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		internal bool destroyed;
		string objName;

		public virtual string name { get { return objName; } set { objName = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }
		public override int GetHashCode() { return id; }

		// Unity compares a destroyed object equal to null.
		static bool Alive(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(b, null)) return !Alive(a);
			if (ReferenceEquals(a, null)) return !Alive(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Alive(o); }

		/// <summary>
		/// This stub destroys at once, exactly as DestroyImmediate does. Unity defers Destroy to
		/// the end of the current frame, so in Unity the object still compares non-null for the
		/// rest of that frame.
		/// </summary>
		public static void Destroy(Object obj) { DestroyImmediate(obj); }
		public static void DestroyImmediate(Object obj)
		{
			if (!Alive(obj)) return;
			obj.OnDestroyed();
		}
		internal virtual void OnDestroyed() { destroyed = true; }

		public static Object Instantiate(Object original) { return CloneObject(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = CloneObject(original);
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			if (g != null) { g.transform.position = position; g.transform.rotation = rotation; }
			return o;
		}
		static Object CloneObject(Object original)
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject g = original as GameObject;
			if (g != null) return g.CloneTree(null);
			Component c = original as Component;
			if (c != null)
			{
				GameObject copy = c.gameObject.CloneTree(null);
				return copy.components[c.gameObject.components.IndexOf(c)];
			}
			Object o = original.Copy();
			o.name = original.name + "(Clone)";
			return o;
		}
		// A field-by-field copy with its own id (assets; components override CloneComponent where needed).
		internal Object Copy() { Object o = (Object)MemberwiseClone(); o.id = ++nextId; return o; }
	}

	public sealed class GameObject : Object
	{
		// Every live GameObject, in creation order (what Find searches).
		internal static readonly List<GameObject> live = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		bool activeFlag = true;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			live.Add(this);
			AddComponent(typeof(Transform));
			foreach (Type t in types) AddComponent(t);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return activeFlag; } }
		public bool activeInHierarchy
		{
			get { Transform p = transform.parent; return activeFlag && (p == null || p.gameObject.activeInHierarchy); }
		}
		/// <summary>Unity's old name for activeSelf / SetActive.</summary>
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		/// <summary>
		/// This stub only sets the flag. Unity also calls OnEnable or OnDisable on the behaviours
		/// of the object and its active children.
		/// </summary>
		public void SetActive(bool value) { activeFlag = value; }
		public void SetActiveRecursively(bool state)
		{
			activeFlag = state;
			foreach (Transform c in transform) c.gameObject.SetActiveRecursively(state);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform) && components.Count > 0) return transform;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.Attach(this);
			components.Add(c);
			// OnAdded is empty for every component type in this stub, so no Awake, OnEnable or
			// Start is ever called. Unity calls Awake and OnEnable on a MonoBehaviour during
			// AddComponent, and Start before its first Update.
			c.OnAdded();
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> l = new List<T>();
			foreach (Component c in components) if (c is T) l.Add((T)(object)c);
			return l.ToArray();
		}
		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> l = new List<T>();
			Collect(l, includeInactive);
			return l.ToArray();
		}
		void Collect<T>(List<T> l, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components) if (c is T) l.Add((T)(object)c);
			foreach (Transform ch in transform) ch.gameObject.Collect(l, includeInactive);
		}

		/// <summary>Finds a live, active GameObject by name, or by a path "a/b/c" of names.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject g in live.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				if (name.IndexOf('/') < 0) { if (g.name == name) return g; continue; }
				string path = name.TrimStart('/');
				Transform t = g.transform;
				string full = t.name;
				for (Transform p = t.parent; p != null; p = p.parent) full = p.name + "/" + full;
				if (full == path || (!name.StartsWith("/") && full.EndsWith("/" + path))) return g;
			}
			return null;
		}

		/// <summary>
		/// Children are destroyed depth-first, then the object is unparented and its components are
		/// flagged. In this stub no OnDisable or OnDestroy message reaches the components, while
		/// Unity sends both.
		/// </summary>
		internal override void OnDestroyed()
		{
			foreach (Transform c in transform.Children()) c.gameObject.OnDestroyed();
			transform.SetParent(null);
			foreach (Component c in components) c.MarkDestroyed();
			live.Remove(this);
			base.OnDestroyed();
		}
		internal void RemoveComponent(Component c) { components.Remove(c); }

		internal GameObject CloneTree(Transform parent)
		{
			GameObject g = new GameObject(parent == null ? name + "(Clone)" : name);
			g.tag = tag; g.layer = layer; g.activeFlag = activeFlag;
			Transform src = transform, dst = g.transform;
			dst.SetParent(parent, false);
			dst.localPosition = src.localPosition; dst.localRotation = src.localRotation; dst.localScale = src.localScale;
			for (int i = 1; i < components.Count; i++)
			{
				Component c = components[i].CloneComponent();
				c.Attach(g);
				g.components.Add(c);
			}
			foreach (Transform ch in src.Children()) ch.gameObject.CloneTree(dst);
			return g;
		}
	}

	public class Component : Object
	{
		GameObject owner;
		internal void Attach(GameObject g) { owner = g; }
		internal virtual void OnAdded() { }
		internal void MarkDestroyed() { destroyed = true; }
		internal virtual Component CloneComponent() { return (Component)Copy(); }
		/// <summary>
		/// Destroying a Transform does nothing here, with no message. Unity refuses it too, but
		/// logs an error telling the caller to destroy the GameObject instead.
		/// </summary>
		internal override void OnDestroyed()
		{
			if (this is Transform) return;	// a transform goes with its GameObject
			if (owner != null) owner.RemoveComponent(this);
			base.OnDestroyed();
		}

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Here enabled is a plain flag that nothing in this stub reads: updates and coroutines
		/// ignore it. In Unity, setting it calls OnEnable or OnDisable.
		/// </summary>
		public bool enabled { get; set; } = true;
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentT;
		readonly List<Transform> children = new List<Transform>();
		Vector3 lpos = Vector3.zero, lscale = Vector3.one;
		Quaternion lrot = Quaternion.identity;

		internal List<Transform> Children() { return new List<Transform>(children); }
		public IEnumerator GetEnumerator() { return Children().GetEnumerator(); }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int i) { return children[i]; }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				Vector3 ps = p != null ? p.lossyScale : Vector3.one;
				lscale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
		}
		static float Div(float a, float b) { return b == 0f ? a : a / b; }
		/// <summary>Finds a child by name, or by a path "a/b" of child names.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform hit = null;
				foreach (Transform c in t.children) if (c.name == part) { hit = c; break; }
				if (hit == null) return null;
				t = hit;
			}
			return t;
		}

		public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
		public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
		public Vector3 localScale { get { return lscale; } set { lscale = value; } }

		public Matrix4x4 localToWorldMatrix
		{
			get { Matrix4x4 m = Matrix4x4.TRS(lpos, lrot, lscale); return parentT != null ? parentT.localToWorldMatrix * m : m; }
		}
		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }
		public Vector3 position
		{
			get { return parentT != null ? parentT.TransformPoint(lpos) : lpos; }
			set { lpos = parentT != null ? parentT.InverseTransformPoint(value) : value; }
		}
		public Quaternion rotation
		{
			get { return parentT != null ? parentT.rotation * lrot : lrot; }
			set { lrot = parentT != null ? Quaternion.Inverse(parentT.rotation) * value : value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale
		{
			get { Vector3 s = lscale; for (Transform p = parentT; p != null; p = p.parentT) s = Vector3.Scale(s, p.lscale); return s; }
		}
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		public Vector3 InverseTransformPoint(Vector3 p) { return worldToLocalMatrix.MultiplyPoint3x4(p); }

		/// <summary>Rotates by Euler angles about the object's own axes.</summary>
		public void Rotate(Vector3 euler) { lrot = lrot * Quaternion.Euler(euler); }
		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 worldUp)
		{
			Vector3 d = target - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		internal override Component CloneComponent() { throw new InvalidOperationException(); }
	}

	public class MonoBehaviour : Behaviour
	{
		// Coroutines still running, in start order.
		static readonly List<Coroutine> running = new List<Coroutine>();

		/// <summary>
		/// This stub starts the coroutine even when the behaviour's GameObject is inactive; the
		/// first frame step then stops it. Unity refuses to start it at all and logs an error that
		/// the game object is inactive.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine(this, routine);
			running.Add(c);
			c.Step();
			return c;
		}
		public void StopCoroutine(Coroutine c) { if (c != null) c.Stop(); }
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in running.ToArray()) if (c.owner == this) c.Stop();
		}
		/// <summary>A coroutine owned by no behaviour (the plugins' tweens and callbacks).</summary>
		internal static void Schedule(IEnumerator routine)
		{
			Coroutine c = new Coroutine(null, routine);
			running.Add(c);
			c.Step();
		}

		/// <summary>
		/// Host call, once a frame (after Update): every running coroutine whose wait is over takes one step.
		/// yield null / a number / WaitForEndOfFrame wait one frame; WaitForSeconds waits for Time.time; a
		/// nested IEnumerator runs inside at once; a Coroutine, WWW, AsyncOperation or CustomYieldInstruction
		/// is waited on until done. A coroutine started during a frame took its first step in StartCoroutine
		/// and goes on next frame. Coroutines of destroyed or inactive behaviours stop; one that throws is
		/// logged and stops, as in Unity.
		/// </summary>
		public static void StepCoroutines()
		{
			stepNo++;
			stepping = true;
			foreach (Coroutine c in running.ToArray())
			{
				if (c.finished) continue;
				if (c.skipAt == stepNo) continue;
				if (c.owner != null && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)) { c.Stop(); continue; }
				if (c.Waiting()) continue;
				c.Step();
			}
			running.RemoveAll(c => c.finished);
			stepping = false;
		}
		internal static int stepNo;
		internal static bool stepping;
		/// <summary>How many coroutines are running (for the host and tests).</summary>
		public static int runningCoroutines { get { return running.FindAll(c => !c.finished).Count; } }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitOn;
		float waitUntil;
		internal bool finished;
		// the frame step that must pass it by: one started during a frame took its first step at once
		internal readonly int skipAt = MonoBehaviour.stepping ? MonoBehaviour.stepNo : MonoBehaviour.stepNo + 1;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }
		internal void Stop() { finished = true; stack.Clear(); }

		internal bool Waiting()
		{
			if (waitOn is WaitForSeconds) return Time.time < waitUntil;
			if (waitOn is Coroutine) return !((Coroutine)waitOn).finished;
			if (waitOn is CustomYieldInstruction) return ((CustomYieldInstruction)waitOn).keepWaiting;
			if (waitOn is AsyncOperation) return !((AsyncOperation)waitOn).isDone;
			return false;
		}

		internal void Step()
		{
			try { Run(); }
			catch (Exception e) { Stop(); Debug.LogError(e); }
		}
		void Run()
		{
			waitOn = null;
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				if (!top.MoveNext()) { stack.Pop(); continue; }	// the caller goes on at once
				object y = top.Current;
				if (y is IEnumerator && !(y is CustomYieldInstruction)) { stack.Push((IEnumerator)y); continue; }
				// A WaitForEndOfFrame is stored as a plain one-frame wait, so the routine resumes
				// on the next StepCoroutines call. Unity resumes it at the end of the same frame,
				// after rendering.
				waitOn = y;
				if (y is WaitForSeconds) waitUntil = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
			finished = true;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}
}
