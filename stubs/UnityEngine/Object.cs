// Stand-in for Unity's engine core (UnityEngine.dll): objects, components, transforms, the life cycle and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }

		// Copies a GameObject with its children and components.
		public static T Instantiate<T>(T original) where T : Object {
			// Only a GameObject can be passed here; any other Object fails the cast. Unity's
			// Instantiate also copies components and other Objects.
			return (T)(Object)Copy((GameObject)(Object)original);
		}

		static GameObject Copy(GameObject original) {
			GameObject copy = new GameObject(original.name);
			copy.active = original.active;
			copy.layer = original.layer;
			CopyValues(original.transform, copy.transform);
			foreach (Component component in original.components.Skip(1))
				CopyValues(component, copy.AddComponent(component.GetType()));
			foreach (Transform child in original.transform)
				Copy(child.gameObject).transform.SetParent(copy.transform, false);
			return copy;
		}

		// Values and strings are copied; reference fields stay the copy's own fresh ones.
		static void CopyValues(Component from, Component to) {
			foreach (FieldInfo field in from.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (field.FieldType.IsValueType || field.FieldType == typeof(string))
					field.SetValue(to, field.GetValue(from));
		}

		/// <summary>
		/// The object is only unlinked from the scene, at once, and only a GameObject is accepted.
		/// Unity delays destruction until after the current frame's updates and calls OnDestroy.
		/// </summary>
		public static void Destroy(Object obj) {
			GameObject gameObject = (GameObject)obj;
			gameObject.transform.SetParent(null, false);
			GameObject.roots.Remove(gameObject);
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> roots = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool active = true;
		public int layer;
		public Transform transform;

		public GameObject(string name) {
			this.name = name;
			// Every object gets a RectTransform here. In Unity, a plain GameObject gets a
			// Transform.
			transform = AddComponent<RectTransform>();
			roots.Add(this);
		}

		public bool activeInHierarchy {
			get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			active = value;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type) {
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>
		/// Only names are matched, so a name containing '/' finds nothing. Unity's Find walks such
		/// a name as a path.
		/// </summary>
		public static GameObject Find(string name) {
			return Active(roots).FirstOrDefault(o => o.name == name);
		}

		// The active objects, parents first.
		internal static IEnumerable<GameObject> Active(IEnumerable<GameObject> objects) {
			foreach (GameObject o in objects.Where(o => o.active).ToList()) {
				yield return o;
				foreach (GameObject child in Active(o.transform.Cast<Transform>().Select(t => t.gameObject)))
					yield return child;
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine coroutine = new Coroutine { routine = routine };
			PlayerLoop.coroutines.Add(coroutine);
			coroutine.Resume();
			return coroutine;
		}

		/// <summary>
		/// Matching coroutines are stopped on any behaviour. Unity stops only those started on this
		/// behaviour.
		/// </summary>
		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine coroutine in PlayerLoop.coroutines.Where(c => c.routine == routine))
				coroutine.done = true;
		}

		internal void Call(string method) {
			MethodInfo info = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			try {
				if (info != null) info.Invoke(this, null);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException);
			}
		}
	}

	public class Coroutine {
		internal IEnumerator routine;
		internal object wait;
		internal int frame;
		internal bool done;

		// Null and WaitForEndOfFrame wait for the next frame; the others until their time, transfer or coroutine is over.
		internal bool Ready {
			get {
				WaitForSeconds seconds = wait as WaitForSeconds;
				WWW www = wait as WWW;
				Coroutine other = wait as Coroutine;
				return frame < Time.frameCount && (seconds == null || Time.time >= seconds.until)
					&& (www == null || www.isDone) && (other == null || other.done);
			}
		}

		internal void Resume() {
			try {
				done = !routine.MoveNext();
				wait = done ? null : routine.Current;
				frame = Time.frameCount;
			} catch (Exception e) {
				Debug.LogError(e);
				done = true;
			}
		}
	}

	public class WaitForEndOfFrame {
	}

	public class WaitForSeconds {
		internal float until;

		public WaitForSeconds(float seconds) {
			until = Time.time + seconds;
		}
	}

	public class Transform : Component, IEnumerable {
		List<Transform> children = new List<Transform>();
		public Transform parent;
		public Vector3 localEulerAngles;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation {
			get { return Quaternion.Euler(localEulerAngles); }
			set { localEulerAngles = value.eulerAngles; }
		}

		public IEnumerator GetEnumerator() {
			return children.ToList().GetEnumerator();
		}

		public Transform Find(string path) {
			Transform found = this;
			foreach (string name in path.Split('/'))
				found = found == null ? null : found.children.FirstOrDefault(c => c.name == name);
			return found;
		}

		/// <summary>
		/// worldPositionStays is ignored, since there are no world positions here.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays) {
			if (this.parent != null) this.parent.children.Remove(this); else GameObject.roots.Remove(gameObject);
			this.parent = parent;
			if (parent != null) parent.children.Add(this); else GameObject.roots.Add(gameObject);
		}

		public void DetachChildren() {
			foreach (Transform child in this)
				child.SetParent(null, false);
		}
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
	}

	// Not Unity's: the host's side of the engine, which runs the frames.
	public static class PlayerLoop {
		internal static List<Coroutine> coroutines = new List<Coroutine>();

		// One frame: Awake for newly active behaviours, Start before their first Update, Update, then the coroutines
		// whose wait is over. The input given for this frame is cleared after it.
		public static void Step(float deltaTime) {
			Time.frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			List<MonoBehaviour> behaviours = GameObject.Active(GameObject.roots).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.awoken && b.gameObject.activeInHierarchy)) {
				behaviour.awoken = true;
				behaviour.Call("Awake");
			}
			foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled && !b.started && b.gameObject.activeInHierarchy)) {
				behaviour.started = true;
				behaviour.Call("Start");
			}
			foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled && b.started && b.gameObject.activeInHierarchy))
				behaviour.Call("Update");
			foreach (Coroutine coroutine in coroutines.ToList())
				if (!coroutine.done && coroutine.Ready) coroutine.Resume();
			coroutines.RemoveAll(c => c.done);
			Input.Clear();
		}

		// Unloads the scene: its objects and coroutines.
		public static void Clear() {
			GameObject.roots.Clear();
			coroutines.Clear();
		}
	}
}
