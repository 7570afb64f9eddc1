/*
 * Moves a video from one channel to another by posting its id and the destination channel id.
 * Choosing the origin channel loads its videos through APISystemManager, and picking a video shows
 * its downloaded thumbnail. Every dropdown keeps a placeholder at index 0, so lookups subtract
 * one. The migrate coroutine tries up to three times and hides the panel on success.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using UnityEngine.UI;
using Google.ProtocolBuffers;
using System.Collections.Generic;
using System;



public class APIMigrateVideoManager : MonoBehaviour {
	
	public Dropdown ChannelOrigin;
	public Dropdown ChannelDestiny;
	public Dropdown VideoToMigrate;
	public RawImage thumb;

	private int id_channel_origin;
	/// <summary>
	/// Set to -1 when the destination placeholder is chosen, and MigrateVideo refuses that value.
	/// </summary>
	private int id_channel_destiny;
	private int id_video;

	public void OriginDropsChanged () {

		if (ChannelOrigin.value == 0 ) {
			OnEnable();
			return;
		}

		APISystemManager.Instance.InitVideoFill(ChannelOrigin.value-1);


		id_channel_origin = APISystemManager.Instance.Channels[ChannelOrigin.value-1].id_channel;

		StartCoroutine(FillVideoDrop());


	}

	/// <summary>
	/// The placeholder clears the destination. Otherwise value-1 indexes Channels, so value 2 picks
	/// Channels[1].
	/// </summary>
	public void DestinyDropsChanged () {
		if (ChannelDestiny.value == 0 ) {
			id_channel_destiny = -1;
			return;
		}
		
 
		id_channel_destiny = APISystemManager.Instance.Channels[ChannelDestiny.value-1].id_channel;
	}
	/// <summary>
	/// thumbtex is filled by a separate download for each video. It stays null if that download
	/// failed or has not finished, so the image can be blank.
	/// </summary>
	public void VideoDropChanged () {
		if (VideoToMigrate.value == 0) {
			thumb.texture = null;
			id_video = -1;
		}
		else {
			thumb.texture = APISystemManager.Instance.CurrentVideoResults[VideoToMigrate.value-1].thumbtex;
			id_video = APISystemManager.Instance.CurrentVideoResults[VideoToMigrate.value-1].id_video;
		}
		
	}

	/// <summary>
	/// Shows a loading entry and polls every 0.1 s on CurrVideosLoaded. It then lists titles behind
	/// a placeholder, so option i+1 matches CurrentVideoResults[i].
	/// </summary>
	private IEnumerator FillVideoDrop () {
		
		VideoToMigrate.ClearOptions();
		
		List<string> vops = new List<string>();
		vops.Add("- Loading Videos -");
		
		VideoToMigrate.AddOptions(vops);
		
		yield return new WaitForSeconds(0.1f);
		
		while (!APISystemManager.Instance.CurrVideosLoaded)
		{
			
			yield return new WaitForSeconds(0.1f);	
		}

		vops.Clear();

		vops.Add("- Select Video -");
		
		
		VideoToMigrate.ClearOptions();
		for (int i = 0; i < APISystemManager.Instance.CurrentVideoResults.Count; i++) {
			vops.Add(APISystemManager.Instance.CurrentVideoResults[i].title);
		}
		VideoToMigrate.AddOptions(vops);
		
		VideoToMigrate.value = 0;
		yield break;
		
	}
	
	/// <summary>
	/// Always passes. The channel checks are done in MigrateVideo.
	/// </summary>
	private bool Validate() {
		
		return true;
		
	}
	public void Save () {
		
		if (Validate()) {
			StartCoroutine(MigrateVideo());
		}
		
	}


	private IEnumerator MigrateVideo() {

		// Rejects moving a video into the channel it is already in, or with no destination chosen,
		// before the loader or any request starts.
		if (id_channel_destiny == id_channel_origin || id_channel_destiny < 0) {
			MessageManager.Instance.Show("Can't Migrate video. Check Channel destination.");
			
			yield break;
		}

		Loader.Instance.EnableLoader(true);
		Loader.Instance.SetLog("Migrating Video. video_id: " + id_video + " channel to: " + id_channel_destiny);
		Debug.Log(id_video + "  " + id_channel_destiny);
		yield return new WaitForSeconds(0.1f);
		bool videoMigrated = false;
		int c = 0;
		while (!videoMigrated) {
			c++;
			Loader.Instance.SetLog("Attempting connection " + c + "...");
			string url=APISystemManager.URLMigrateVideo;
			
			
			WWWForm form = new WWWForm();
			
			// This endpoint takes the field names "id_video" and "id_channel".
			form.AddField("id_video", id_video);
			form.AddField("id_channel", id_channel_destiny);
			
			WWW www = new WWW(url,form);
			yield return www;
			if (www.error == null) {
				
				Loader.Instance.SetLog("Connection returned " + www.text + "...");
				// A reply containing the character 0 or the word ERROR counts as a server-side
				// failure.
				if (www.text.Contains("0") || www.text.Contains("ERROR")) {
					MessageManager.ShowMessage("ERROR: Video could not be migrated. Error on the server.");
				}
				else{
					MessageManager.ShowMessage("Video Migrated Successfuly");
					videoMigrated = true;
					APISystemManager.Instance.RefreshChannels();
				}
			}
			else {
				Loader.Instance.SetLog("ERROR: " + www.error);
				MessageManager.ShowMessage("ERROR: Video could not be migrated. Can't connect to the server.");
			}
			
			
			// Allows at most three attempts. After a success the loop still waits one second
			// before its condition ends it.
			if (c == 3) {
				break;
			}
			
			yield return new WaitForSeconds(1.0f);
			
			
			
		}
		
		Loader.Instance.EnableLoader(false);
		
		if (!videoMigrated)
			MessageManager.ShowMessage("ERROR: Video could not be migrated. Check connection and try again.");
		else
			gameObject.SetActive(false);
		
		yield break;
		
		
	}
	
	public void Cancel () {
		
		ChannelDestiny.ClearOptions ();
		ChannelOrigin.ClearOptions ();
		VideoToMigrate.ClearOptions ();

		ChannelDestiny.value = 0;
		ChannelOrigin.value = 0;
		VideoToMigrate.value = 0;
	}
	
	private void OnDisable () {
		
		Cancel ();
		
	}
	
	/// <summary>
	/// Both channel dropdowns get the same list with the placeholder first, so their indexes line
	/// up with Channels in the same way.
	/// </summary>
	private void OnEnable () {
		Cancel ();
		
		List<string> cops = new List<string>();
		
		
		cops.Add("- Select Channel -");
		for (int i = 0; i < APISystemManager.Instance.Channels.Count; i++) {
			cops.Add(APISystemManager.Instance.Channels[i].name);
		}
		ChannelDestiny.AddOptions(cops);
		ChannelOrigin.AddOptions(cops);
		
		ChannelOrigin.value = 0;
		ChannelDestiny.value = 0;
		List<string> vops = new List<string>();
		vops.Add("- Select Channel First -");
		
		VideoToMigrate.ClearOptions();
		VideoToMigrate.AddOptions(vops);
		
		VideoToMigrate.value = 0;
		
	}
	
	
}
