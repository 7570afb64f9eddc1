/*
 * Lets a user pick a channel and one of its videos, edit that video's fields, and save or delete
 * it by posting forms to the server. Choosing a channel asks APISystemManager to load that
 * channel's videos. A coroutine then waits for CurrVideosLoaded before it fills the video dropdown
 * from CurrentVideoResults. Picking a video copies its values into the input fields and records
 * id_video, which the save and delete coroutines send. Both dropdowns keep a placeholder at index
 * 0, so every lookup subtracts one. Enabling or disabling the object resets the form.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using UnityEngine.UI;
using Google.ProtocolBuffers;
using System.Collections.Generic;
using System;

public class APIEditVideoManager : MonoBehaviour {
	
	public Dropdown ChannelOrigin;
	public Dropdown VideoToEdit;

	public InputField TitleField;
	public InputField DescriptionField;
	public InputField DurationField;
	public InputField URLVideoField;
	public InputField URLThumbField;
	public Toggle StereoModeToggle;
	public Text VideoIDText;

	public GameObject Blocker;
	public GameObject DeleteSure;

	/// <summary>
	/// Id of the chosen channel, copied from APISystemManager.Channels and posted along with edits.
	/// </summary>
	private int id_channel;
	/// <summary>
	/// Id of the chosen video. VideoDropChanged sets it to -1 when the placeholder is picked, and
	/// then Delete will not open its confirmation.
	/// </summary>
	private int id_video;
	
	

	/// <summary>
	/// Index 0 is the "- Select Channel -" placeholder, so choosing it resets the whole form
	/// instead of loading videos. Any other value maps to Channels[value-1]: value 3 picks
	/// Channels[2].
	/// </summary>
	public void OriginDropsChanged () {

		if (ChannelOrigin.value == 0 ) {
			OnEnable();
			return;
		}

		// The load starts before FillVideoDrop, because InitVideoFill clears CurrVideosLoaded
		// right away and the coroutine waits on that flag.
		APISystemManager.Instance.InitVideoFill(ChannelOrigin.value-1);


		id_channel = APISystemManager.Instance.Channels[ChannelOrigin.value-1].id_channel;

		StartCoroutine(FillVideoDrop());


	}
	/// <summary>
	/// Choosing the placeholder blanks every field, shows the Blocker and sets id_video to -1. A
	/// real choice copies that video's stored values from CurrentVideoResults[value-1] into the
	/// fields.
	/// </summary>
	public void VideoDropChanged () {
		if (VideoToEdit.value == 0) {
			Blocker.SetActive(true);
			TitleField.text = string.Empty;
			DescriptionField.text = string.Empty;
			DurationField.text = string.Empty;
			URLVideoField.text = string.Empty;
			URLThumbField.text = string.Empty;
			StereoModeToggle.isOn = false;
			id_video = -1;
			VideoIDText.text = "No Video";
			return;
		}
		Blocker.SetActive(false);
		id_video = APISystemManager.Instance.CurrentVideoResults[VideoToEdit.value-1].id_video;
		TitleField.text = APISystemManager.Instance.CurrentVideoResults[VideoToEdit.value-1].title;
		DescriptionField.text = APISystemManager.Instance.CurrentVideoResults[VideoToEdit.value-1].description;
		DurationField.text = APISystemManager.Instance.CurrentVideoResults[VideoToEdit.value-1].duration;
		URLVideoField.text = APISystemManager.Instance.CurrentVideoResults[VideoToEdit.value-1].url_video;
		URLThumbField.text = APISystemManager.Instance.CurrentVideoResults[VideoToEdit.value-1].url_thumb;
		// The server stores stereo as an integer, and only the value 1 turns the toggle on.
		StereoModeToggle.isOn = (APISystemManager.Instance.CurrentVideoResults[VideoToEdit.value-1].stereo == 1);
		VideoIDText.text = "Video ID: " + id_video;



	}

	/// <summary>
	/// Shows a loading entry, then polls every 0.1 s until APISystemManager reports the load has
	/// ended. It then lists the titles behind a "- Select Video -" placeholder, so option i+1
	/// matches CurrentVideoResults[i].
	/// </summary>
	private IEnumerator FillVideoDrop () {

		VideoToEdit.ClearOptions();

		List<string> vops = new List<string>();
		vops.Add("- Loading Videos -");

		VideoToEdit.AddOptions(vops);

		yield return new WaitForSeconds(0.1f);

		// CurrVideosLoaded is also set after three failed fetches, so the loop ends then as well
		// and the list may hold only the placeholder.
		while (!APISystemManager.Instance.CurrVideosLoaded)
		{

			yield return new WaitForSeconds(0.1f);	
		}

		vops.Clear();

		vops.Add("- Select Video -");


		VideoToEdit.ClearOptions();
		for (int i = 0; i < APISystemManager.Instance.CurrentVideoResults.Count; i++) {
			vops.Add(APISystemManager.Instance.CurrentVideoResults[i].title);
		}
		VideoToEdit.AddOptions(vops);

		// Back to the placeholder, so no video is preselected after the list is rebuilt.
		VideoToEdit.value = 0;
		yield break;

	}

	/// <summary>
	/// Gathers every problem into one message instead of stopping at the first one. Maximum lengths
	/// are checked on the raw text and minimums on the trimmed text: a title of " a " passes the 32
	/// limit but fails the two-character minimum.
	/// </summary>
	private bool Validate() {

		string t = string.Empty;

		if (TitleField.text.Length > 32) {
			t += "ERROR: Title field is too long. Max lenght 32.\n";
		}

		if (DescriptionField.text.Length > 255) {
			t += "ERROR: Description field is too long. Max lenght 255.\n";
		}

		// Five characters fits mm:ss, and "123:45" has six so it is rejected. Only the length is
		// checked, not the format.
		if (DurationField.text.Length > 5) {
			t += "ERROR: Duration field is too long. Max lenght 5. Example: 00:00 (mm:ss)\n";
		}

		if (URLVideoField.text.Length > 500) {
			t += "ERROR: Video URL field is too long or not valid. Max lenght 500.\n";
		}
		
		if (URLThumbField.text.Length > 500) {
			t += "ERROR: Thumbnail URL field is too long or not valid. Max lenght 500.\n";
		}

		if (TitleField.text.Trim() == string.Empty || TitleField.text.Trim().Length < 2) {
			t += "ERROR: Title field is invalid. Try a different name.\n";
		}

		if (DescriptionField.text.Trim() == string.Empty || DescriptionField.text.Trim().Length < 2) {
			t += "ERROR: Description field is invalid. Try a different value.\n";
		}

		if (DurationField.text.Trim() == string.Empty || DurationField.text.Trim().Length < 2) {
			t += "ERROR: Duration field is invalid. Try a different value. Example 00:00 (mm:ss)\n";
		}

		if (URLThumbField.text.Trim() == string.Empty || URLThumbField.text.Trim().Length < 2) {
			t += "ERROR: Thumbnail URL field is invalid. Try a different value.\n";
		}

		if (URLVideoField.text.Trim() == string.Empty || URLVideoField.text.Trim().Length < 2) {
			t += "ERROR: Video URL field is invalid. Try a different value.\n";
		}


		// Any gathered error blocks the save and is shown through MessageManager.
		if (t != string.Empty) {

			MessageManager.Instance.Show(t);

			return false;
		}

		return true;

	}
	public void Save () {

		if (Validate()) {
			StartCoroutine(SaveEditVideo());
		}

	}

	/// <summary>
	/// Only opens the confirmation panel. The delete itself runs when YesDelete is called.
	/// </summary>
	public void Delete () {


		if (id_channel >= 0 && id_video >= 0){
			DeleteSure.SetActive(true);
		}
		else {
			MessageManager.ShowMessage("ERROR: Not a valid Channel.");
		}

		
	}

	public void YesDelete () {

		StartCoroutine(DeleteVideo());

	}

	/// <summary>
	/// Posts the edited fields up to three times, one second apart, until the server's reply reads
	/// as success. A reply counts as a failure if its text contains the character 0 or the word
	/// ERROR. On success the channel list is reloaded and this panel is hidden.
	/// </summary>
	private IEnumerator SaveEditVideo() {

		Loader.Instance.EnableLoader(true);
		Loader.Instance.SetLog("Editing Video. video_id: " + id_video);
		Debug.Log(id_video);
		yield return new WaitForSeconds(0.1f);
		bool videoEdited = false;
		int c = 0;
		while (!videoEdited) {
			c++;
			Loader.Instance.SetLog("Attempting connection " + c + "...");
			string url=APISystemManager.URLEditVideo;


			WWWForm form = new WWWForm();

			form.AddField("idvideo", id_video);
			form.AddField("title", TitleField.text);
			form.AddField("description", DescriptionField.text);
			form.AddField("url", URLVideoField.text);
			form.AddField("duration", DurationField.text);
			form.AddField("thumb", URLThumbField.text);
			// Stereo is sent as "1" or "0", matching the integer the server returns.
			if (StereoModeToggle.isOn)
				form.AddField("stereo", "1");
			else
				form.AddField("stereo", "0");

			form.AddField("channel", id_channel);


			WWW www = new WWW(url,form);
			yield return www;
			if (www.error == null) {
				
				Loader.Instance.SetLog("Connection returned " + www.text + "...");
				if (www.text.Contains("0") || www.text.Contains("ERROR")) {
					MessageManager.ShowMessage("ERROR: Video could not be Edited. Error on the server.");
				}
				else{
					MessageManager.ShowMessage("Video Edited Successfuly");
					videoEdited = true;
					APISystemManager.Instance.RefreshChannels();
				}
			}
			else {
				Loader.Instance.SetLog("ERROR: " + www.error);
				MessageManager.ShowMessage("ERROR: Video could not be Edited. Can't connect to the server.");
			}


			// Stops after the third attempt without the extra wait. After a success the loop still
			// waits one second before its condition ends it.
			if (c == 3) {
				break;
			}
			
			yield return new WaitForSeconds(1.0f);
			
			
			
		}
		
		Loader.Instance.EnableLoader(false);
		
		if (!videoEdited)
			MessageManager.ShowMessage("ERROR: Video could not be Edited. Check connection and try again.");
		else
			gameObject.SetActive(false);
		
		yield break;
		
		
	}
	
	/// <summary>
	/// Uses the same three-try loop and success test as SaveEditVideo, but posts only idvideo to
	/// the delete endpoint.
	/// </summary>
	private IEnumerator DeleteVideo() {

		
		Loader.Instance.EnableLoader(true);
		Loader.Instance.SetLog("Deleting Video. video_id: " + id_video);
		Debug.Log(id_video);
		yield return new WaitForSeconds(0.1f);
		bool videoDeleted = false;
		int c = 0;
		while (!videoDeleted) {
			c++;
			Loader.Instance.SetLog("Attempting connection " + c + "...");
			string url=APISystemManager.URLDeleteVideo;
			
			
			WWWForm form = new WWWForm();
			
			form.AddField("idvideo", id_video);

			
			WWW www = new WWW(url,form);
			yield return www;
			if (www.error == null) {
				
				Loader.Instance.SetLog("Connection returned " + www.text + "...");
				if (www.text.Contains("0") || www.text.Contains("ERROR")) {
					MessageManager.ShowMessage("ERROR: Video could not be Deleted. Error on the server.");
				}
				else{
					MessageManager.ShowMessage("Video Deleted Successfuly");
					videoDeleted = true;
					APISystemManager.Instance.RefreshChannels();
				}
			}
			else {
				Loader.Instance.SetLog("ERROR: " + www.error);
				MessageManager.ShowMessage("ERROR: Video could not be Deleted. Can't connect to the server.");
			}
			
			
			if (c == 3) {
				break;
			}
			
			yield return new WaitForSeconds(1.0f);
			
			
			
		}
		
		Loader.Instance.EnableLoader(false);
		
		if (!videoDeleted)
			MessageManager.ShowMessage("ERROR: Video could not be Deleted. Check connection and try again.");
		else
			gameObject.SetActive(false);
		
		yield break;
		
	
	}


	/// <summary>
	/// Empties both dropdowns and sets their indexes back to 0. OnEnable refills them.
	/// </summary>
	public void Cancel () {

		ChannelOrigin.ClearOptions ();
		VideoToEdit.ClearOptions ();
		ChannelOrigin.value = 0;
		VideoToEdit.value = 0;
	}

	/// <summary>
	/// Clearing on disable means a reopened panel starts from empty lists rather than the previous
	/// channel's videos.
	/// </summary>
	private void OnDisable () {

		Cancel ();

	}

	/// <summary>
	/// Rebuilds the channel list from APISystemManager.Channels with a placeholder first, so the
	/// dropdown index is always one more than the channel index. The video dropdown gets only "-
	/// Select Channel First -". The Blocker stays up until a video is picked.
	/// </summary>
	private void OnEnable () {
		Cancel ();

		List<string> cops = new List<string>();


		cops.Add("- Select Channel -");
		for (int i = 0; i < APISystemManager.Instance.Channels.Count; i++) {
			cops.Add(APISystemManager.Instance.Channels[i].name);
		}
		ChannelOrigin.AddOptions(cops);

	


		ChannelOrigin.value = 0;
		List<string> vops = new List<string>();
		vops.Add("- Select Channel First -");
		
		VideoToEdit.ClearOptions();
		VideoToEdit.AddOptions(vops);

		VideoToEdit.value = 0;

		Blocker.SetActive(true);

	}

	
}
