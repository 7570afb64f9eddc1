// Stand-in for the Unity player's side of the engine, for the start and the tests: loads the built scene,
// runs the frames, delivers a tap, tells whether the application quit and prints what the screen shows.
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.VR;

namespace UnityEngine
{
	public static class Host
	{
		internal static List<GameObject> Objects = new List<GameObject>();
		internal static bool loaded, mouseDown;
		static bool tapped;
		public static bool quit { get; internal set; }

		// A new, empty scene.
		public static void Reset()
		{
			Objects.Clear();
			loaded = quit = tapped = false;
			VRSettings.enabled = false;
		}

		// Like a scene load: every field is wired already; Awake and OnEnable go to the active objects.
		public static void Load()
		{
			loaded = true;
			foreach (GameObject g in Objects.Where(g => g.transform.parent == null).ToList())
				g.Send(true);
		}

		public static void Tap()
		{
			tapped = true;
		}

		internal static List<MonoBehaviour> Behaviours()
		{
			return Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
		}

		public static void Frame()
		{
			mouseDown = tapped;
			tapped = false;
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
			{
				b.started = true;
				b.Message("Start");
			}
			foreach (string message in new[] { "FixedUpdate", "Update" })
				foreach (MonoBehaviour b in Behaviours())
					b.Message(message);
			foreach (Coroutine c in Behaviours().SelectMany(b => b.routines).ToList())
				if (c.owner.routines.Contains(c) && c.Ready)
					c.Step();
			mouseDown = false;
		}

		// Runs frames until no coroutine runs, or for the given seconds at most; true when it ended idle.
		public static bool Run(float seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			do
			{
				Frame();
				Thread.Sleep(10);
			}
			while (!quit && Busy && clock.Elapsed.TotalSeconds < seconds);
			return !Busy;
		}

		static bool Busy => Behaviours().Any(b => !b.started || b.routines.Count > 0);

		// The active object of that name, as a person can reach it on the screen.
		public static GameObject Find(string name)
		{
			return Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static string Print()
		{
			StringBuilder screen = new StringBuilder("VR " + (VRSettings.enabled ? "on" : "off") + "\n");
			foreach (GameObject g in Objects.Where(g => g.transform.parent == null))
				Print(g, "", screen);
			return screen.ToString();
		}

		static void Print(GameObject g, string indent, StringBuilder screen)
		{
			if (!g.active)
				return;
			screen.Append(indent + g.name);
			foreach (Component c in g.components)
				if (c.Show() is string shown)
					screen.Append(" " + shown);
			screen.AppendLine();
			foreach (Transform t in g.transform.children)
				Print(t.gameObject, indent + "  ", screen);
		}
	}
}
