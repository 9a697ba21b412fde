// Stand-in for Unity's runtime services (UnityEngine.dll): time, screen, application, console and input.
// The host gives Input its keys, drag and touches for one frame; PlayerLoop.Step clears them after that frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {

	public static class Time {
		public static float deltaTime, time;
		internal static int frameCount;
	}

	public static class Screen {
		public static int sleepTimeout, width = 1080, height = 1920;
		public static ScreenOrientation orientation = ScreenOrientation.Portrait;

		/// <summary>
		/// The fullscreen argument is ignored; only the stored size changes.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class SleepTimeout {
		public const int NeverSleep = -1;
	}

	public enum ScreenOrientation {
		Portrait,
		LandscapeRight
	}

	public static class Application {
		public static string persistentDataPath = Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "360videos")).FullName;
		// Set by Quit, for the host.
		public static bool quitting;

		/// <summary>
		/// Quit only sets the flag, unlike Unity, whose Quit ends the player.
		/// </summary>
		public static void Quit() {
			quitting = true;
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogError(object message) {
			Console.Error.WriteLine(message);
		}
	}

	public enum KeyCode {
		Escape
	}

	public struct Touch {
		public Vector2 deltaPosition;
	}

	public static class Input {
		public static List<KeyCode> keysDown = new List<KeyCode>();
		public static bool mouseButton;
		public static Vector2 mouseDelta;
		public static Touch[] touches = new Touch[0];

		public static int touchCount { get { return touches.Length; } }

		public static bool GetKeyDown(KeyCode key) {
			return keysDown.Contains(key);
		}

		public static bool GetMouseButton(int button) {
			return button == 0 && mouseButton;
		}

		public static float GetAxis(string axisName) {
			return axisName == "Mouse X" ? mouseDelta.x : axisName == "Mouse Y" ? mouseDelta.y : 0;
		}

		internal static void Clear() {
			keysDown.Clear();
			mouseButton = false;
			mouseDelta = Vector2.zero;
			touches = new Touch[0];
		}
	}
}
