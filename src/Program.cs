using System;
using System.Collections.Generic;
using UnityEngine;

// The start: plays the host's part and no more. It builds the first scene around ApplicationLoader, holds the
// scene builder that Application.LoadLevel* call, and runs frames while it reads typed lines, the stand-in for
// the touch screen: frames N, tap PATH, send PATH MESSAGE [ARG], scene TYPE, tree, quit.
public static class Program {
	// The game's singletons, each on its own inactive object that ApplicationLoader activates.
	static readonly Type[] singletons = {
		typeof(InitializePlatforms),
	};

	public static int Main(string[] args) {
		int framesAtEnd = args.Length > 0 ? int.Parse(args[0]) : 0;
		Boot();
		string line;
		while ((line = Console.ReadLine()) != null) {
			if (!Command(line)) {
				Quit();
				return 0;
			}
		}
		UnityHost.Step(framesAtEnd);
		Quit();
		return 0;
	}

	// Starts the game as the player's device would: the first scene is loaded.
	public static void Boot() {
		UnityHost.SceneBuilder = BuildScene;
		BuildScene("main", false);
	}

	// The scene builder: makes the objects of a scene file.
	public static void BuildScene(string name, bool additive) {
		if (name == "main") {
			BuildFirstScene();
			return;
		}
		Debug.LogError("Scene '" + name + "' has no builder");
	}

	static void BuildFirstScene() {
		var activateOnLoad = new List<GameObject>();
		foreach (Type type in singletons) {
			var holder = new GameObject(type.Name);
			holder.SetActive(false);
			holder.AddComponent(type);
			activateOnLoad.Add(holder);
		}
		Make<ApplicationLoader>("ApplicationLoader", loader => loader.activateOnLoad = activateOnLoad);
	}

	// Makes an object carrying T with its inspector fields set before Awake, as a scene file would.
	public static T Make<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component {
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent;
		T component = go.AddComponent<T>();
		if (setup != null) setup(component);
		go.SetActive(true);
		return component;
	}

	// Runs one typed line; returns false on quit.
	public static bool Command(string line) {
		string[] words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0) return true;
		switch (words[0]) {
			case "frames":
				UnityHost.Step(words.Length > 1 ? int.Parse(words[1]) : 1);
				break;
			case "tap":
			case "send":
				GameObject target = words.Length > 1 ? UnityHost.FindPath(words[1]) : null;
				if (target == null) Console.WriteLine("no active object at " + (words.Length > 1 ? words[1] : "(none)"));
				else if (words[0] == "tap") UnityHost.Tap(target);
				else if (words.Length > 2) target.SendMessage(words[2], words.Length > 3 ? words[3] : null, SendMessageOptions.DontRequireReceiver);
				break;
			case "tree":
				Console.Write(UnityHost.Tree());
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
		return true;
	}

	// The program's end: the scripts hear OnApplicationQuit.
	public static void Quit() {
		UnityHost.SendApplicationMessage("OnApplicationQuit");
	}
}
