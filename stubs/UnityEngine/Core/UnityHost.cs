// The engine stand-in's own entry points, which Unity has no name for: the world's objects, frames, levels, taps, and a reset for tests.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine {
	public static class UnityHost {
		static readonly List<GameObject> gameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static readonly List<(string name, bool additive)> levelQueue = new List<(string, bool)>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<string> openedURLs = new List<string>();
		internal static int tick;

		// Builds a level by name when Application.LoadLevel* asks for it (the start sets it): name, additive.
		public static Action<string, bool> SceneBuilder;

		// Where Resources.Load reads from; null means Resources/ in the output folder.
		public static string ResourcesFolder;

		// Game time that one frame advances.
		public static float FrameSeconds {
			get { return Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f; }
		}

		public static IReadOnlyList<string> OpenedURLs { get { return openedURLs; } }

		internal static void Register(GameObject go) { gameObjects.Add(go); }
		internal static void Register(Component c) { if (c is MonoBehaviour mb) behaviours.Add(mb); }
		internal static IEnumerable<GameObject> AllGameObjects() { return gameObjects.Where(g => !g.destroyed).ToArray(); }
		public static IEnumerable<GameObject> Roots() { return AllGameObjects().Where(g => g.transform.parent == null); }

		// --- activation -----------------------------------------------------------------------

		internal static void Activate(GameObject go) {
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) if (!c.destroyed) Awaken(c);
			foreach (Transform child in go.transform.children.ToArray()) Activate(child.gameObject);
		}

		internal static void Awaken(Component c) {
			if (!(c is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy) return;
			if (!mb.awoken) {
				mb.awoken = true;
				Messages.Call(mb, "Awake", null, false);
			}
			if (mb.enabledField && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
		}

		internal static void Enable(MonoBehaviour mb) { Messages.Call(mb, "OnEnable", null, false); }

		internal static void Deactivate(GameObject go) {
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) {
					mb.StopAllCoroutines();
					if (mb.enabledField) Messages.Call(mb, "OnDisable", null, false);
				}
		}

		// --- destruction ----------------------------------------------------------------------

		internal static void QueueDestroy(Object obj, float delay) { destroyQueue.Add((obj, Time.time + delay)); }

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				if (go.activeInHierarchy) Deactivate(go);
				DestroyTree(go);
				go.transform.AttachTo(null);
			}
			else if (obj is Transform t) {
				DestroyNow(t.gameObject);
			}
			else if (obj is Component c) {
				if (c is MonoBehaviour mb && mb.awoken) {
					mb.StopAllCoroutines();
					if (mb.enabledField && c.gameObject.activeInHierarchy) Messages.Call(mb, "OnDisable", null, false);
					Messages.Call(mb, "OnDestroy", null, false);
					behaviours.Remove(mb);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else {
				obj.destroyed = true;
			}
		}

		// Every script of the tree hears OnDestroy before any component of the tree is gone.
		static void DestroyTree(GameObject go) {
			HearOnDestroy(go);
			RemoveTree(go);
		}

		static void HearOnDestroy(GameObject go) {
			foreach (Transform child in go.transform.children.ToArray()) HearOnDestroy(child.gameObject);
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken) Messages.Call(mb, "OnDestroy", null, false);
		}

		static void RemoveTree(GameObject go) {
			foreach (Transform child in go.transform.children.ToArray()) RemoveTree(child.gameObject);
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour mb) behaviours.Remove(mb);
				c.destroyed = true;
			}
			go.destroyed = true;
			gameObjects.Remove(go);
		}

		// --- levels ---------------------------------------------------------------------------

		internal static void QueueLevel(string name, bool additive) { levelQueue.Add((name, additive)); }

		static void LoadQueuedLevels() {
			while (levelQueue.Count > 0) {
				var (name, additive) = levelQueue[0];
				levelQueue.RemoveAt(0);
				if (!additive) foreach (GameObject root in Roots()) if (!root.keepOnLoad) DestroyNow(root);
				if (SceneBuilder == null) Debug.LogError("Level '" + name + "' couldn't be loaded: no scene builder");
				else SceneBuilder(name, additive);
			}
		}

		// --- frames ---------------------------------------------------------------------------

		public static void Step(int frames = 1) {
			for (int i = 0; i < frames; i++) Frame();
		}

		// Network work in flight (HTTP.Request, WWW, the Java downloader): while some is, a frame lasts up to its real
		// time, so the device's clock and the network's run together.
		static int networkBusy;
		static readonly object networkGate = new object();
		internal static void NetworkBegin() { lock (networkGate) networkBusy++; }
		internal static void NetworkEnd() { lock (networkGate) { networkBusy--; System.Threading.Monitor.PulseAll(networkGate); } }

		static void WaitForNetwork() {
			DateTime until = DateTime.UtcNow.AddSeconds(FrameSeconds);
			lock (networkGate)
				while (networkBusy > 0) {
					TimeSpan left = until - DateTime.UtcNow;
					if (left <= TimeSpan.Zero) break;
					System.Threading.Monitor.Wait(networkGate, left);
				}
		}

		static void Frame() {
			WaitForNetwork();
			Time.Advance(FrameSeconds);
			AndroidBridge.Pump();
			tick++;
			RunStarts();
			Physics.SendTriggers();
			Broadcast("Update");
			foreach (Coroutine c in coroutines.ToArray()) c.Resume(false);
			Animator.Tick();
			Broadcast("LateUpdate");
			Broadcast("OnGUI");
			tick++;
			foreach (Coroutine c in coroutines.ToArray()) c.Resume(true);
			ProcessDestroys();
			LoadQueuedLevels();
		}

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabledField && mb.awoken && mb.gameObject.activeInHierarchy; }

		static void RunStarts() {
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.started || !Live(mb)) continue;
				mb.started = true;
				Messages.Call(mb, "Start", null, true);
			}
		}

		static void Broadcast(string message) {
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && Live(mb) && Messages.Has(mb, message)) Messages.Call(mb, message, null, false);
		}

		static void ProcessDestroys() {
			var due = destroyQueue.Where(d => d.at <= Time.time).ToList();
			destroyQueue.RemoveAll(d => d.at <= Time.time);
			foreach (var d in due) DestroyNow(d.obj);
		}

		// Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every live script.
		public static void SendApplicationMessage(string message, object arg = null) {
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) Messages.Call(mb, message, arg, false);
		}

		// The animator controller's part that the code relies on: once the state from has played through, the
		// animator goes on to the state to (as a transition with exit time does).
		public static void SetExitTransition(Animator animator, string from, string to) { animator.exits[from] = to; }

		// The animator controller's default state, which a live animator that has played nothing starts in.
		public static void SetDefaultState(Animator animator, string state) { animator.controller.defaultState = state; }

		// An event of the state's clip: at this time in the clip (seconds) the animator sends the message to its object's scripts.
		public static void AddStateEvent(Animator animator, string state, float time, string message) {
			if (!animator.controller.events.ContainsKey(state)) animator.controller.events[state] = new List<(float, string)>();
			animator.controller.events[state].Add((time, message));
		}

		// A prefab under Resources: Resources.Load(path) gives a blank placeholder prefab.
		public static void AddResourcesPrefab(string path) { if (!Resources.prefabs.ContainsKey(path)) Resources.prefabs[path] = null; }

		// Makes an inactive object stand for a prefab asset: it stays out of play, and Instantiate gives active copies.
		public static GameObject AsPrefab(GameObject go) {
			go.SetActive(false);
			go.isPrefab = true;
			return go;
		}

		// --- the touch screen's stand-in --------------------------------------------------------

		// A press and a release on an object, as a finger on the touch screen would: Input's button 0 held at the object's
		// screen point for a frame, NGUI's OnPress/OnClick and the OnMouse messages, then a frame that sees the finger lifted.
		// False when its collider is off.
		public static bool Tap(GameObject go) {
			if (!Press(go)) return false;
			Release();
			Step(1);
			return true;
		}

		// The finger: put down on an object (not on one whose collider is off) for a frame, slid over frames, lifted. A finger that
		// slid is a drag: lifting it clicks nothing.
		static GameObject pressed;
		static bool slid;

		public static bool Press(GameObject go) {
			Collider collider = go.GetComponent<Collider>();
			if (collider != null && !collider.enabled) return false;
			Input.mousePosition = ScreenPoint(go);
			Input.SetMouseButton(0, true);
			Input.touchCount = 1;
			pressed = go;
			slid = false;
			UICamera.selectedObject = go;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
			Step(1);
			return true;
		}

		// Slides the finger by offset (screen pixels), evenly over the frames.
		public static void Move(Vector3 offset, int frames = 10) {
			Vector3 from = Input.mousePosition;
			slid = true;
			for (int i = 1; i <= frames; i++) {
				Input.mousePosition = from + offset * ((float)i / frames);
				Step(1);
			}
		}

		public static void MoveTo(GameObject go, int frames = 10) { Move(ScreenPoint(go) - Input.mousePosition, frames); }

		public static void Release() {
			Input.SetMouseButton(0, false);
			Input.touchCount = 0;
			GameObject go = pressed;
			pressed = null;
			if (go == null) return;
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnMouseUp", null, SendMessageOptions.DontRequireReceiver);
			if (!slid) go.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
		}

		// The device's back key, pressed for a frame.
		public static void Back() {
			Input.PressButton("Cancel");
			Step(1);
		}

		// Where an object shows on the screen: its collider's centre (or its position) through the camera of its own root
		// (a scene's camera, the HUD's UI camera), else the main camera.
		static Vector3 ScreenPoint(GameObject go) {
			Camera cam = go.transform.root.GetComponentsInChildren<Camera>().FirstOrDefault(c => c.enabled) ?? Camera.main;
			Collider collider = go.GetComponent<Collider>();
			Vector3 at = collider != null ? collider.bounds.center : go.transform.position;
			return cam != null ? cam.WorldToScreenPoint(at) : Vector3.zero;
		}

		// Finds an active object by its path of names from a root ("Root/Child/Grandchild"), each name as Tree shows it.
		public static GameObject FindPath(string path) {
			GameObject found = null;
			foreach (string part in path.Split('/')) {
				found = (found == null ? Roots() : found.transform.children.Select(c => c.gameObject)).FirstOrDefault(g => g.activeInHierarchy && Label(g) == part);
				if (found == null) return null;
			}
			return found;
		}

		// An active object's name, with "#n" for the n-th (from the second) of active siblings of that name.
		static string Label(GameObject go) {
			IEnumerable<GameObject> siblings = go.transform.parent == null ? Roots() : go.transform.parent.children.Select(c => c.gameObject);
			int n = siblings.TakeWhile(g => g != go).Count(g => g.activeInHierarchy && g.name == go.name) + 1;
			return n > 1 ? go.name + "#" + n : go.name;
		}

		// The screen's stand-in: every active object, indented under its parent, with the text its components show
		// (and the clip an audio source is playing or the sprite a sprite renderer shows, in parentheses).
		public static string Tree() {
			var sb = new StringBuilder();
			foreach (GameObject root in Roots()) Describe(root, 0, sb);
			return sb.ToString();
		}

		static void Describe(GameObject go, int depth, StringBuilder sb) {
			if (!go.activeInHierarchy) return;
			sb.Append(new string(' ', depth * 2)).Append(Label(go));
			// A collider, renderer or script that is off is marked: it can't be touched, isn't drawn, or does nothing.
			var scripts = go.components.Where(c => !(c is Transform))
				.Select(c => c.GetType().Name + ((c is Collider col && !col.enabled) || (c is Renderer r && !r.enabled) || (c is Behaviour b && !b.enabled) ? " off" : "")).ToArray();
			if (scripts.Length > 0) sb.Append(" [").Append(string.Join(", ", scripts)).Append(']');
			// Where a touchable object stands, when not at the world's origin.
			Vector3 at = go.transform.position;
			if ((go.GetComponent<Collider>() != null || go.GetComponent<Collider2D>() != null) && at != Vector3.zero)
				sb.Append(string.Format(System.Globalization.CultureInfo.InvariantCulture, " @({0:0.##}, {1:0.##}, {2:0.##})", at.x, at.y, at.z));
			foreach (Component c in go.components) {
				PropertyInfo text = c.GetType().GetProperties().FirstOrDefault(p => p.Name == "text" && p.PropertyType == typeof(string));
				if (text != null && text.CanRead && !(c is MonoBehaviour mb && !mb.awoken)) {
					string value = text.GetValue(c) as string;
					if (!string.IsNullOrEmpty(value)) sb.Append(" \"").Append(value.Replace("\n", "\\n")).Append('"');
				}
				if (c is AudioSource a && a.isPlaying && a.clip != null) sb.Append(" (").Append(a.clip.name).Append(')');
				if (c is SpriteRenderer sr && sr.sprite != null) sb.Append(" (").Append(sr.sprite.name).Append(')');
				// An animator's state and how far into it it is (normalized time).
				if (c is Animator an && an.Shown is string shown) sb.Append(" <").Append(shown).Append('>');
				// A bar's fill (a slider, a progress bar), from 0 to 1.
				PropertyInfo fill = c.GetType().GetProperties().FirstOrDefault(p => p.Name == "value" && p.PropertyType == typeof(float));
				if (fill != null && c is MonoBehaviour bar && bar.awoken) sb.Append(" =").Append(((float)fill.GetValue(c)).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture));
			}
			sb.AppendLine();
			foreach (Transform child in go.transform.children.ToArray()) Describe(child.gameObject, depth + 1, sb);
		}

		// --- tests ----------------------------------------------------------------------------

		// Empties the world and the engine's clocks and caches, as a new start of the program would.
		public static void Reset() {
			// As when Unity quits: every object is destroyed, its scripts hearing OnDisable, then OnDestroy, before any is gone.
			GameObject[] roots = Roots().ToArray();
			foreach (GameObject root in roots) if (root.activeInHierarchy) Deactivate(root);
			foreach (GameObject root in roots) HearOnDestroy(root);
			foreach (GameObject root in roots) RemoveTree(root);
			foreach (GameObject go in gameObjects.ToArray()) { foreach (Component c in go.components) c.destroyed = true; go.destroyed = true; }
			gameObjects.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			levelQueue.Clear();
			coroutines.Clear();
			openedURLs.Clear();
			Time.Reset();
			PlayerPrefs.Reset();
			Input.Reset();
			pressed = null;
			GUI.Reset();
			Screen.Reset();
			AudioListener.Reset();
			Physics2D.Reset();
			AndroidBridge.Reset();
			Application.targetFrameRate = 0;
			SceneBuilder = null;
			ResourcesFolder = null;
		}
	}
}
