// The example plays Unity's part: it builds the scene, runs the frames in real time and takes the user's taps and keys
// as typed lines. Arguments: the server's URL (ending in /), then a data folder instead of the user's own.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using talvirel;

public static class Program {

	/// <summary>
	/// The main loop handles at most one typed line per pass, sleeps, then runs one frame. It ends
	/// when Application.Quit is called or when input runs out.
	/// </summary>
	public static void Main(string[] args) {
		// This is set before the scene is built or any frame runs, so every later read of
		// persistentDataPath sees the given folder. CreateDirectory makes the folder if it is
		// missing and returns its full path.
		if (args.Length > 1) Application.persistentDataPath = Directory.CreateDirectory(args[1]).FullName;
		XMLController controller = BuildScene(args.Length > 0 ? args[0] : "http://localhost:8000/");
		ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
		// Console.ReadLine blocks, so reading runs on its own thread. The concurrent queue hands
		// each line to the frame loop. Because the thread is a background thread, it does not keep
		// the process alive once the loop ends.
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
			// A null line marks the end of input and stops the loop below.
			lines.Enqueue(null);
		}) { IsBackground = true }.Start();
		Stopwatch clock = Stopwatch.StartNew();
		double last = 0;
		while (!Application.quitting) {
			string line;
			// Only one line is taken per frame. Input.Clear runs after every Step, so each
			// command's input is seen by exactly one frame. For example, "drag 5 0" followed by
			// "escape" are handled in two successive frames, not together.
			if (lines.TryDequeue(out line)) {
				if (line == null) break;
				Command(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries), controller);
			}
			// Sleeping about 15 ms caps the loop near 60 frames a second. deltaTime comes from the
			// stopwatch, not from the sleep, so a pass that took 20 ms steps the frame with 0.02.
			Thread.Sleep(15);
			double now = clock.Elapsed.TotalSeconds;
			PlayerLoop.Step((float)(now - last));
			last = now;
		}
	}

	// One typed line: its input counts for the next frame.
	static void Command(string[] words, XMLController controller) {
		// Splitting with RemoveEmptyEntries turns a blank or all-space line into no words.
		if (words.Length == 0) return;
		switch (words[0]) {
		case "escape":
			// Cardboard.BackButtonPressed reads this through Input.GetKeyDown during the next
			// frame.
			Input.keysDown.Add(KeyCode.Escape);
			break;
		case "yes":
		case "no":
			// This answers the popup last opened through MNP.Show. When no popup is open, Answer
			// does nothing.
			MNP.Answer(words[0] == "yes" ? MNDialogResult.YES : MNDialogResult.NO);
			break;
		case "drag":
			// The command needs two numbers after the word. For example, "drag 10 -5" makes
			// GetAxis give 10 for "Mouse X" and -5 for "Mouse Y", with the button held, for one
			// frame.
			Input.mouseButton = true;
			Input.mouseDelta = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
			break;
		case "screen":
			// Each of these objects is printed with its active children. An inactive one prints
			// nothing, because Print returns at once for it.
			foreach (GameObject shown in new[] { controller.verticalCanvas, controller.horizontalCanvas, controller.smartphoneCanvas,
				controller.cardboardCamera, controller.smartphoneCamera, controller.sphere, controller.stereoSphere })
				Print(shown.transform, "");
			Console.WriteLine("VR mode " + (controller.cardboardScript.VRModeEnabled ? "on" : "off") + ", " + Screen.orientation
				+ ", camera turned " + controller.smartphoneCamera.transform.localEulerAngles.x + " " + controller.smartphoneCamera.transform.localEulerAngles.y);
			break;
		default:
			// GameObject.Find sees only active objects, walking the roots in creation order,
			// parents first. When both canvases are active, "CancelDownload" finds the one under
			// horizontalCanvas, because that canvas was made before smartphoneCanvas. A button on
			// a hidden panel reports no active button.
			GameObject pressed = GameObject.Find(words[0]);
			Button button = pressed == null ? null : pressed.GetComponent<Button>();
			if (button != null) button.onClick.Invoke(); else Console.WriteLine("No active button " + words[0]);
			break;
		}
	}

	static void Print(Transform transform, string indent) {
		// An inactive object hides its whole subtree.
		if (!transform.gameObject.activeInHierarchy) return;
		Text text = transform.GetComponent<Text>();
		Image image = transform.GetComponent<Image>();
		AspectRatioFitter fitter = transform.GetComponent<AspectRatioFitter>();
		// Each line shows the name, then ": " and the text when there is a Text component, the
		// picture's pixel size when the Image has a sprite, and the fitter's ratio.
		Console.WriteLine(indent + transform.name + (text != null ? ": " + text.text : "")
			+ (image != null && image.sprite != null ? " [picture " + image.sprite.texture.width + "x" + image.sprite.texture.height + "]" : "")
			+ (fitter != null ? " [aspect ratio " + fitter.aspectRatio + "]" : ""));
		foreach (Transform child in transform) Print(child, indent + "  ");
	}

	// The scene as Unity would load it: its objects, named and nested as the scripts find them, and the fields it sets.
	public static XMLController BuildScene(string serverURL) {
		XMLController controller = Add<XMLController>(null, "XMLController");
		controller.serverURL = serverURL;
		GameObject vertical = controller.verticalCanvas = Add(null, "verticalCanvas");
		// A path with slashes makes each missing level in turn: here "TopBar", then "Logo" under
		// it.
		Add(vertical, "TopBar/Logo");
		Add<Image>(vertical, "Background").color = new Color(0.1f, 0.1f, 0.1f, 1);
		Add<Image>(vertical, "BlackCover");
		controller.loadingXML = Add(vertical, "loadingXML");
		Add<LoadingAnimation>(controller.loadingXML, "Spinner");
		AddButton(controller.loadingXML, "Reset", controller.Reset);
		controller.videos = Add(vertical, "videos");
		Add(controller.videos, "Viewport/Content");
		controller.infoButton = AddButton(vertical, "infoButton", controller.OpenCloseInfo);
		controller.infoPanel = Add(vertical, "infoPanel");
		Add<Text>(controller.infoPanel, "Viewport/Content/Text");
		GameObject selected = controller.selectedVideo = Add(vertical, "selectedVideo");
		Add<Text>(selected, "Text/Title");
		Add<Text>(selected, "Text/Description");
		Add<Text>(selected, "Text/Downloaded").text = "Downloaded";
		Add<Text>(selected, "Text/NotDownloaded").text = "Not downloaded";
		// The Image and the AspectRatioFitter sit on the same Picture object.
		Add<Image>(selected, "PictureContainer/Picture").gameObject.AddComponent<AspectRatioFitter>();
		AddButton(selected, "PlaySingleVideo", controller.PlaySingleVideo);
		AddButton(selected, "RemoveVideo", controller.RemoveVideo);
		AddButton(selected, "CloseSingleVideo", controller.CloseSingleVideo);

		GameObject horizontal = controller.horizontalCanvas = Add(null, "horizontalCanvas");
		Add<Text>(horizontal, "Downloading/DownloadPerc");
		Add(horizontal, "Downloading/DownloadBar");
		Add<Text>(horizontal, "Countdown/Text");
		// Add reuses a child that already exists. The second call therefore returns this same
		// ChooseExperience, and both mode buttons end up under one object.
		AddButton(Add(horizontal, "ChooseExperience"), "SetCardboardMode", controller.SetCardboardMode);
		AddButton(Add(horizontal, "ChooseExperience"), "SetSmartphoneMode", controller.SetSmartphoneMode);
		Add<Text>(horizontal, "PutHeadphones/Cardboard").text = "Put on your Cardboard and your headphones";
		Add<Text>(horizontal, "PutHeadphones/NoCardboard").text = "Put on your headphones";
		AddButton(horizontal, "CancelDownload", controller.CancelDownload);
		controller.smartphoneCanvas = Add(null, "smartphoneCanvas");
		AddButton(controller.smartphoneCanvas, "CancelDownload", controller.CancelDownload);
		controller.fadeBlackCanvas = Add<CanvasGroup>(null, "fadeBlackCanvas");

		controller.cardboardScript = Add<Cardboard>(null, "Cardboard");
		// The eye cameras made in AddEye go under this object.
		controller.cardboardCamera = Add(controller.cardboardScript.gameObject, "cardboardCamera");
		controller.smartphoneCamera = Add<Camera>(null, "smartphoneCamera").gameObject;
		controller.smartphoneCamera.AddComponent<RotateCamera>();
		controller.sphere = Add(null, "sphere");
		controller.stereoSphere = Add(null, "stereoSphere");
		AddEye(controller, "Left", VRVideoMode.LEFT, 8);
		AddEye(controller, "Right", VRVideoMode.RIGHT, 9);
		// The eye objects exist but stay inactive here. PlayerLoop only runs Awake and Start for
		// behaviours whose objects are active in the hierarchy, so the eyes' MPMP_VR_Setup scripts
		// start only once stereoSphere is shown.
		controller.sphere.SetActive(false);
		controller.stereoSphere.SetActive(false);
		Add<MPMP>(null, "MPMP.instance");
		return controller;
	}

	// An eye: its camera under the cardboard camera, and its sphere, on a layer of its own, under the stereo sphere.
	static void AddEye(XMLController controller, string name, VRVideoMode mode, int layer) {
		GameObject eye = Add(controller.stereoSphere, name + "Sphere");
		eye.layer = layer;
		// These four corners of the unit square give MPMP.Set_VR_UV values to map. For RIGHT, x
		// values 0 and 1 become 0.5 and 1.
		eye.AddComponent<MeshFilter>().mesh.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
		eye.AddComponent<MeshRenderer>();
		MPMP_VR_Setup setup = eye.AddComponent<MPMP_VR_Setup>();
		setup.vrMode = mode;
		setup.vrCamera = Add<Camera>(controller.cardboardCamera, name + "Eye");
	}

	// The object at path under parent (a new root where parent is null), made where it is missing.
	static GameObject Add(GameObject parent, string path) {
		// With a null parent, the lookup has nowhere to search. The first name therefore always
		// becomes a new root, even if a root with that name already exists.
		Transform at = parent == null ? null : parent.transform;
		foreach (string name in path.Split('/')) {
			Transform found = at == null ? null : at.Find(name);
			if (found == null) {
				found = new GameObject(name).transform;
				// SetParent takes the new object out of the root list, where its constructor put
				// it, and attaches it under the current level.
				if (at != null) found.SetParent(at, false);
			}
			at = found;
		}
		return at.gameObject;
	}

	/// <summary>
	/// A new component is added on every call, even if the object already has one of that type.
	/// </summary>
	static T Add<T>(GameObject parent, string path) where T : Component {
		return Add(parent, path).AddComponent<T>();
	}

	/// <summary>
	/// The GameObject is returned because the controller's fields for buttons hold GameObjects.
	/// </summary>
	static GameObject AddButton(GameObject parent, string name, UnityAction click) {
		Button button = Add<Button>(parent, name);
		button.onClick.AddListener(click);
		return button.gameObject;
	}
}
