// Stand-in for the Unity engine (UnityEngine, UnityEngine.VR): web requests, application, input, screen,
// layers, math, textures and materials, only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	// A real request through HttpClient, so the system proxy (http_proxy) applies; file:// URLs read the file.
	public class WWW
	{
		readonly Task task;
		public string error;
		public byte[] bytes = new byte[0];
		public float progress;

		public WWW(string url, WWWForm form = null)
		{
			task = Fetch(url, form);
		}

		public bool isDone => task.IsCompleted;
		public int bytesDownloaded => bytes.Length;
		public string text => Encoding.UTF8.GetString(bytes);
		public Texture2D texture => new Texture2D { data = bytes };

		async Task Fetch(string url, WWWForm form)
		{
			try
			{
				if (url.StartsWith("file://"))
				{
					bytes = File.ReadAllBytes(url.Substring("file://".Length));
				}
				else
				{
					using HttpClient client = new HttpClient();
					HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
					if (form != null)
						request.Content = new FormUrlEncodedContent(form.fields);
					using HttpResponseMessage response = await client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
					if ((int)response.StatusCode >= 400)
						error = (int)response.StatusCode + " " + response.ReasonPhrase;
					long total = response.Content.Headers.ContentLength ?? 0;
					using Stream stream = await response.Content.ReadAsStreamAsync();
					MemoryStream body = new MemoryStream();
					byte[] buffer = new byte[65536];
					int n;
					while ((n = await stream.ReadAsync(buffer)) > 0)
					{
						body.Write(buffer, 0, n);
						if (total > 0)
							progress = (float)body.Length / total;
					}
					bytes = body.ToArray();
				}
				progress = 1;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}
	}

	public static class Application
	{
		// UNITY_PERSISTENT_DATA_PATH overrides the folder, for tests.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
					?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VideoChannels");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// Sends OnApplicationQuit and sets Host.quit but leaves the process running, unlike a
		/// Unity player, which closes; Main's loop stops on the flag.
		/// </summary>
		public static void Quit()
		{
			foreach (MonoBehaviour b in Host.Behaviours())
				b.Message("OnApplicationQuit");
			Host.quit = true;
		}
	}

	public static class Input
	{
		public static bool GetMouseButtonDown(int button)
		{
			// Only button 0 can read as down, and only during the frame after Host.Tap; Unity
			// reports every mouse button.
			return button == 0 && Host.mouseDown;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920 by 1080, unlike Unity, which reports the current screen or window size.
		/// </summary>
		public static int width => 1920;
		public static int height => 1080;
	}

	public struct LayerMask
	{
		// Reads the user layers from the project's ProjectSettings/TagManager.asset, copied beside the program.
		public static int NameToLayer(string layerName)
		{
			string[] lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"));
			int first = Array.FindIndex(lines, l => l.Trim() == "layers:") + 1;
			for (int i = first; i < lines.Length && lines[i].TrimStart().StartsWith("-"); i++)
				if (lines[i].Trim().Substring(1).Trim() == layerName)
					return i - first;
			return -1;
		}
	}

	public struct Vector2
	{
		public float x, y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero => new Vector2(0, 0);
		public static Vector2 one => new Vector2(1, 1);
		public static Vector2 right => new Vector2(1, 0);
		public static Vector2 up => new Vector2(0, 1);

		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

		public override string ToString() => "(" + x.ToString("0.##") + ", " + y.ToString("0.##") + ")";
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public override string ToString() => "(" + x + ", " + y + ", " + z + ")";
	}

	// Kept as its Euler angles: nothing here composes rotations.
	public struct Quaternion
	{
		Vector3 euler;

		public static Quaternion identity => new Quaternion();

		public static Quaternion Euler(Vector3 euler) => new Quaternion { euler = euler };

		public override string ToString() => euler.ToString();
	}

	public static class Mathf
	{
		public static int Min(int a, int b) => Math.Min(a, b);
	}

	public class Texture : Object
	{
		internal byte[] data = new byte[0];
	}

	public class Texture2D : Texture
	{
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureScale = Vector2.one;
		public Vector2 mainTextureOffset;
	}

	public class MeshRenderer : Component
	{
		public Material material = new Material();

		internal override string Show()
		{
			return "layer " + gameObject.layer + " scale " + material.mainTextureScale + " offset " + material.mainTextureOffset
				+ (material.mainTexture == null ? "" : " texture " + material.mainTexture.data.Length + " bytes");
		}
	}
}

namespace UnityEngine.VR
{
	public static class VRSettings
	{
		/// <summary>
		/// A plain flag here; in Unity, setting it switches the VR device on or off.
		/// </summary>
		public static bool enabled;
	}
}
