/*
 * Holds the channel and video data the editing panels read, along with the endpoint URLs they post
 * to. On start it fetches the channel list, retrying every second until the reply parses.
 * InitVideoFill clears the current video list and starts a coroutine that fetches one channel's
 * videos and then downloads each thumbnail. CurrVideosLoaded tells callers when that fetch has
 * ended, whether it succeeded or not. RefreshChannels runs the channel load again after a change
 * on the server.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using UnityEngine.UI;
using Google.ProtocolBuffers;
using System.Collections.Generic;

public class APISystemManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake, so other scripts can use it from their own Start or later.
	/// </summary>
	public static APISystemManager Instance;


	public static string URLAddChannel = "http://api.videochannels.example/addchannel.php";
	public static string URLEditChannel = "http://api.videochannels.example/editchannel.php";
	public static string URLDeleteChannel = "http://api.videochannels.example/deletechannel.php";

	public static string URLAddVideo = "http://api.videochannels.example/addvideo.php";
	public static string URLDeleteVideo = "http://api.videochannels.example/deletevideo.php";
	public static string URLEditVideo = "http://api.videochannels.example/editvideo.php";
	public static string URLMigrateVideo = "http://api.videochannels.example/migratevideo.php";

	public List<APIChannelElement> Channels;
	public List<APIVideoElement> CurrentVideoResults;
	private bool ChannelsLoaded = false;
	/// <summary>
	/// False while a video fetch is running. Set to true when the fetch ends, even after three
	/// failures.
	/// </summary>
	public bool CurrVideosLoaded = false;

	/// <summary>
	/// Channel id whose videos were fully fetched, or -1 while loading or after a failed fetch.
	/// </summary>
	private int loadedChannel = -1;


	private void Awake() {
		Channels = new List<APIChannelElement>();
		CurrentVideoResults = new List<APIVideoElement>();
		Instance = this;
	}


	/// <summary>
	/// Retries without limit, one second apart, until ProcessJSON succeeds, and shows a message on
	/// each connection error.
	/// </summary>
	private IEnumerator Start()
	{
		Loader.Instance.EnableLoader(true);
		while (!ChannelsLoaded)
		{
			

			
			Loader.Instance.SetLog("Attepmting to connect...");
			string url=URLManager.ChannelLoadURL;
			
			
			WWW www = new WWW(url);
			
			yield return www;
			if (www.error == null)
			{
				
				if (ProcessJSON(www.text))
					ChannelsLoaded = true;
				
			}
			else{
				Debug.Log("ERROR: "+ www.error);
				MessageManager.ShowMessage("ERROR: No internet connection available. Please make sure you are connected to a WiFi Network and try again.");
			}
			yield return new WaitForSeconds(1.0f);
			
			
			
		}
		
		yield break;

	}
	
	/// <summary>
	/// Returns false only when the text cannot be parsed. Otherwise every array item is appended to
	/// Channels, so the caller must empty the list first to avoid duplicates.
	/// </summary>
	private bool ProcessJSON(string js)
	{

		Debug.Log(js);
		
		JSONNode N = JSON.Parse(js.Trim());
		if (N == null)
		{
			MessageManager.ShowMessage("ERROR: No internet connection available. Please make sure you are connected to the internet and try again.");
	
			Debug.Log("Error");
			
			return false;
		}
		
		
		
		for (int i = 0; i < N.Count; i++)
		{
			
			APIChannelElement n = new APIChannelElement();
			
			n.id_channel = N[i]["id_channel"].AsInt;
			n.name = N[i]["name"];
			n.keywords = N[i]["keywords"];
			Channels.Add(n);
		}
		
		for (int i = 0; i < Channels.Count; i++)
		{
			Loader.Instance.SetLog("ChannelLoaded: " + Channels[i].name);
		}
		
		Loader.Instance.EnableLoader(false);
		return true;
	}

	/// <summary>
	/// Returns the index of the first channel that has a comma-separated keyword equal to the
	/// search text, ignoring case and surrounding spaces. It returns -2 before channels load and -1
	/// when nothing matches. For example, keywords "Sports, Soccer" and the search " SOCCER " both
	/// reduce to "soccer", so that channel matches.
	/// </summary>
	public int SearchChannel (string s) {
	
		if (!ChannelsLoaded) {
			return -2;
		}

		char[] delims = new char[] {','};

		string se = s.ToLower().Trim();
		for (int i = 0; i < Channels.Count; i++) {
			
			string[] keys = Channels[i].keywords.Split(delims);
			
			for (int j = 0; j < keys.Length; j++) {

				Debug.Log("comparing: " + keys[j].ToLower().Trim() + " with "  + se);


				if (se == keys[j].ToLower().Trim()) {

					return i;
				}

			}

		}
		

		return -1;
	}

	/// <summary>
	/// Returns null for an out-of-range index or before loading ends, and InitVideoFill relies on
	/// that to reject a bad choice.
	/// </summary>
	public APIChannelElement GetChannel (int i) {
		
		if (ChannelsLoaded && i < Channels.Count && i >= 0) {
			
			return Channels[i];
			
		}

		return null;

	}

	void Update () {
		

	} 

	/// <summary>
	/// The list is cleared first because ProcessJSON appends. Starting Start again reloads it with
	/// the same retry loop.
	/// </summary>
	public void RefreshChannels () {

		Debug.Log("Refreshing Channels");

		ChannelsLoaded = false;
		Channels.Clear();
		StartCoroutine(Start());
	}

	public class APIChannelElement {
		
		public int id_channel;
		public string name;
		public string keywords;
	}

	/// <summary>
	/// CurrVideosLoaded is cleared before anything else, so a caller that waits next never sees the
	/// previous fetch's flag. An invalid index starts nothing, returns false and leaves the flag
	/// false.
	/// </summary>
	public bool InitVideoFill(int c) {

		CurrVideosLoaded = false;

		APIChannelElement ch = GetChannel(c);

		if (ch != null) {

			// Halts every coroutine on this object, including an earlier LoadVideos and its
			// thumbnail downloads, so they cannot write into the list that is cleared next.
			StopAllCoroutines();
			CurrentVideoResults.Clear();
			StartCoroutine(LoadVideos(ch.id_channel, ch.id_channel));
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Posts the channel id as "param". On a reply that parses, it starts one thumbnail download
	/// per video, one per frame. It gives up after three failed tries. The second argument is used
	/// only to set loadedChannel.
	/// </summary>
	private IEnumerator LoadVideos(int id_channel, int chan)
	{
		loadedChannel = -1;
		int tries = 0;

		bool AllLoaded = false;
		
		while (!AllLoaded)
		{
			



			
			string url=URLManager.VideoDownloadURL;
			
			
			WWWForm form = new WWWForm();
			form.AddField("param", id_channel);
			WWW www = new WWW(url,form);
			
			
			yield return www;
			// A reply that does not parse counts as a failed try, the same as a connection error.
			if (www.error == null && ProcessJSONVideo(www.text))
			{


				for (int i = 0; i < CurrentVideoResults.Count; i++)
				{
					
					StartCoroutine(GetVideoThumb(i));
					
					yield return new WaitForEndOfFrame();
				}
				AllLoaded = true;
				
			}
			else{
				Debug.Log("ERROR: "+ www.error);
				tries++;
				if (tries>=3) {
					MessageManager.ShowMessage("ERROR: Unable to fetch videos list. Please make sure you are connected to a WiFi Network and try again");
					break;
				}
			}


			yield return new WaitForSeconds(1.0f);
			
			
		}

		if (AllLoaded) {
			loadedChannel = chan;
		}

		


		CurrVideosLoaded = true;
		yield break;
		
		
		
	}

	/// <summary>
	/// Sets thumbtex when the download finishes. On an error thumbtex stays null.
	/// </summary>
	private IEnumerator GetVideoThumb(int i)
	{
		
		
		
		
		WWW wwwthumbtext = new WWW(CurrentVideoResults[i].url_thumb);
		yield return wwwthumbtext;
		if (wwwthumbtext.error == null)
		{

			CurrentVideoResults[i].thumbtex = wwwthumbtext.texture;
			
		}
		
		
		
		
	}

	private bool ProcessJSONVideo(string js)
	{

		JSONNode N = JSON.Parse(js);
		if (N == null)
		{
			return false;
		}
		
		for (int i = 0; i < N.Count; i++)
		{
			
			APIVideoElement n = new APIVideoElement();
			
			n.id_video = N[i]["id_video"].AsInt;
			n.title = N[i]["title"];
			n.description = N[i]["description"];
			n.url_video = ((string)N[i]["url_video"]).Replace(@"/\", "/");
			n.url_thumb = ((string)N[i]["url_thumb"]).Replace(@"/\", "/");
			n.stereo = N[i]["stereo"].AsInt;
			n.duration = N[i]["duration"];
			n.id_channel = N[i]["id_channel"].AsInt;
			
			
			
			CurrentVideoResults.Add(n);
		}
		
		for (int i = 0; i < CurrentVideoResults.Count; i++)
		{
			Loader.Instance.SetLog(CurrentVideoResults[i].title);
			
		}
		
		return true;
	}


	public class APIVideoElement {
		
		public int id_video;
		public string title;
		public string description;
		public string url_video;
		public string url_thumb;
		public int stereo;
		public string duration;
		public int id_channel;


		/// <summary>
		/// Not in the JSON. GetVideoThumb fills it later.
		/// </summary>
		public Texture2D thumbtex;
		
	}

	public void QuitApp () {

		Application.Quit();
	}
	

}
