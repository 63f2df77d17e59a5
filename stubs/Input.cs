// Stand-in of the engine's input and screen: touches, mouse, keys and axes are fed by the typed
// commands (Commands.cs) and hold for one frame; the screen is 1920 x 1080.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None, Space, A, B, Mouse0 }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Screen
	{
		public static int width = 1920, height = 1080;
	}

	public static class Input
	{
		static List<Touch> queuedTouches = new List<Touch>(), frameTouches = new List<Touch>();
		static readonly Dictionary<int, Vector2> lastTouch = new Dictionary<int, Vector2>();
		static HashSet<KeyCode> queuedKeys = new HashSet<KeyCode>(), frameKeys = new HashSet<KeyCode>();
		static Dictionary<string, float> queuedAxes = new Dictionary<string, float>(), frameAxes = new Dictionary<string, float>();
		static bool mouseHeld, wasHeld;

		public static Vector3 mousePosition { get; private set; }
		public static Touch[] touches => frameTouches.ToArray();
		public static int touchCount => frameTouches.Count;
		public static Touch GetTouch(int index) => frameTouches[index];
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		public static bool GetMouseButtonDown(int button) => button == 0 && mouseHeld && !wasHeld;
		public static bool GetMouseButtonUp(int button) => button == 0 && !mouseHeld && wasHeld;
		public static bool GetKeyDown(KeyCode key) => frameKeys.Contains(key) || key == KeyCode.Mouse0 && GetMouseButtonDown(0);
		public static float GetAxis(string axisName) => frameAxes.TryGetValue(axisName, out float v) ? v : 0;

		// The pointer (origin bottom left) and whether button 0 is held, from the next frame on.
		public static void SetMouse(float x, float y, bool held)
		{
			mousePosition = new Vector3(x, y, 0);
			mouseHeld = held;
		}

		// A touch for the next frame; its delta is from that finger's last position.
		public static void AddTouch(int finger, TouchPhase phase, float x, float y)
		{
			var position = new Vector2(x, y);
			Vector2 last = phase != TouchPhase.Began && lastTouch.TryGetValue(finger, out Vector2 l) ? l : position;
			lastTouch[finger] = position;
			queuedTouches.Add(new Touch { fingerId = finger, phase = phase, position = position, deltaPosition = position - last });
		}

		public static void PressKey(KeyCode key) => queuedKeys.Add(key);
		public static void SetAxis(string axisName, float value) => queuedAxes[axisName] = value;

		internal static void BeginFrame()
		{
			(frameTouches, queuedTouches) = (queuedTouches, new List<Touch>());
			(frameKeys, queuedKeys) = (queuedKeys, new HashSet<KeyCode>());
			(frameAxes, queuedAxes) = (queuedAxes, new Dictionary<string, float>());
		}

		internal static void EndFrame()
		{
			wasHeld = mouseHeld;
			frameTouches.Clear();
			frameKeys.Clear();
			frameAxes.Clear();
		}
	}
}
