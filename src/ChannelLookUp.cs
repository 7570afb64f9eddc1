/*
 * Loads the channel list once, retrying every second until a request succeeds, then calls
 * SampleChannel.Instance.InitSearch. After that it answers keyword searches and index lookups over
 * the loaded channels.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using UnityEngine.UI;
using Google.ProtocolBuffers;
using System.Collections.Generic;

public class ChannelLookUp : MonoBehaviour {

	public static ChannelLookUp Instance;

	public GameObject Element;
	public Transform Parent;

	private List<ChannelElement> Channels;

	private bool ChannelsLoaded = false;



	private void Awake() {
		Channels = new List<ChannelElement>();
		Instance = this;
	}

	/// <summary>
	/// ChannelsLoaded becomes true on any successful request, even when the reply fails to parse
	/// and Channels stays empty.
	/// </summary>
	private IEnumerator Start()
	{
		while (!ChannelsLoaded)
		{

			
			string url=URLManager.ChannelLoadURL;
			
			
			WWW www = new WWW(url);
			yield return www;
			if (www.error == null)
			{
				
				ProcessJSON(www.text);
				ChannelsLoaded = true;
				
			}
			else{
				Debug.Log("ERROR: "+ www.error);
				MessageManager.ShowMessage("ERROR: No internet connection available. Please make sure you are connected to a WiFi Network and try again.");
			}
			yield return new WaitForSeconds(1.0f);
			
			
			
		}

		// Runs only after the loop ends, so the search begins with channel loading finished.
		SampleChannel.Instance.InitSearch();
		
		yield break;

	}

	private void ProcessJSON(string js)
	{


		Debug.Log(js);
		
		JSONNode N = JSON.Parse(js.Trim());
		if (N == null)
		{

			MessageManager.ShowMessage("ERROR: No internet connection available. Please make sure you are connected to a WiFi Network and try again.");
			Debug.Log("Error");
			
			return;
		}
		
		
		
		for (int i = 0; i < N.Count; i++)
		{
			
			ChannelElement n = new ChannelElement();
			
			n.id_channel = N[i]["id_channel"].AsInt;
			n.name = N[i]["name"];
			n.keywords = N[i]["keywords"];
			Channels.Add(n);
		}
		
		for (int i = 0; i < Channels.Count; i++)
		{
			Debug.Log(Channels[i].name);
		}
		
	}
	
	/// <summary>
	/// Returns the index of the first channel whose comma-separated keywords include the trimmed,
	/// lower-cased text. It returns -2 before loading ends and -1 when nothing matches. For
	/// example, " News " matches keywords "world, news".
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
	/// Returns null for an out-of-range index or before loading ends.
	/// </summary>
	public ChannelElement GetChannel (int i) {
		
		if (ChannelsLoaded && i < Channels.Count && i >= 0) {
			
			return Channels[i];
			
		}
		
		return null;
		
	}
	


	
	[System.Serializable]
	public class ChannelElement{
		
		public int id_channel;
		public string name;
		public string keywords;
	}
	
}
