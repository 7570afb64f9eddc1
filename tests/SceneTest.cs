using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

// One engine, one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets its own data folder; requests go to a closed port until a test starts the server stand-in.
public abstract class SceneTest : IDisposable
{
	static readonly string ServerDll = typeof(SceneTest).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "ServerDll").Value;
	protected const string NoVideos = "ERROR: Unable to fetch videos list. Please make sure you are connected to a WiFi Network and try again";
	protected readonly string DataFolder = Directory.CreateTempSubdirectory().FullName;
	readonly string channelLoadURL = URLManager.ChannelLoadURL, videoDownloadURL = URLManager.VideoDownloadURL;
	Process server;

	protected SceneTest()
	{
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataFolder);
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + FreePort());
	}

	static int FreePort()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	// Starts the channel server stand-in with its seed data and makes it every request's proxy.
	protected void StartServer()
	{
		int port = FreePort();
		ProcessStartInfo start = new ProcessStartInfo("dotnet") { ArgumentList = { ServerDll, "--urls", "http://127.0.0.1:" + port } };
		start.Environment["Logging__LogLevel__Default"] = "Warning";
		server = Process.Start(start);
		for (int i = 0; i < 200 && !Listening(port); i++)
			Thread.Sleep(100);
		HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
	}

	static bool Listening(int port)
	{
		try
		{
			using TcpClient client = new TcpClient("127.0.0.1", port);
			return true;
		}
		catch (SocketException)
		{
			return false;
		}
	}

	protected static string Post(string php, params string[] fields)
	{
		FormUrlEncodedContent form = new FormUrlEncodedContent(fields.Select(f => f.Split('=')).ToDictionary(f => f[0], f => f[1]));
		using HttpClient client = new HttpClient();
		return client.PostAsync("http://api.videochannels.example/" + php, form).Result.Content.ReadAsStringAsync().Result;
	}

	// Writes a body into a sub-folder of the data folder (the viewer empties only its top) and gives its URL.
	protected string ServerFile(string name, string body)
	{
		string path = Path.Combine(Directory.CreateDirectory(Path.Combine(DataFolder, "server")).FullName, name);
		File.WriteAllText(path, body);
		return "file://" + path;
	}

	protected static void Start(Action buildScene)
	{
		buildScene();
		Host.Load();
		Host.Run(15);
	}

	protected static void Act(params string[] lines)
	{
		foreach (string line in lines)
		{
			Scenes.Act(line);
			Host.Run(15);
		}
	}

	protected static T Shown<T>(string name) where T : Component => Host.Find(name)?.GetComponent<T>();

	// The printed screen line of the object of that name, without its indent.
	protected static string Line(string name) => Host.Print().Split('\n').Select(l => l.Trim()).FirstOrDefault(l => l.StartsWith(name + " "));

	public void Dispose()
	{
		URLManager.ChannelLoadURL = channelLoadURL;
		URLManager.VideoDownloadURL = videoDownloadURL;
		server?.Kill();
		server?.WaitForExit();
		Directory.Delete(DataFolder, true);
	}
}
