/*
 * Finds a channel for a keyword through ChannelLookUp, then downloads that channel's video list by
 * posting the channel id. A parsed reply replaces the previous results: the old thumbnails are
 * destroyed, and ChannelLookUp's hidden template is cloned under its Parent for each video, filled
 * in, and given a coroutine that loads its image. Videos and Elements are filled in the same
 * order, so the index passed to SetTitleID is the one DownloadVideo later uses.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using System.Collections.Generic;

public class ChannelSearch : MonoBehaviour {

	public static ChannelSearch Instance;

	private List<APISystemManager.APIVideoElement> Videos;
	private List<GameObject> Elements;


	private void Awake() {
		Videos = new List<APISystemManager.APIVideoElement>();
		Elements = new List<GameObject>();
		Instance = this;
	}

	public void Search (string keyword) {

		ChannelLookUp.ChannelElement ch = ChannelLookUp.Instance.GetChannel(ChannelLookUp.Instance.SearchChannel(keyword));

		if (ch == null) {
			MessageManager.ShowMessage("ERROR: No channel found for \"" + keyword + "\". Try a different keyword.");
			return;
		}

		// Cancels an unfinished list fetch and any thumbnail downloads for the previous results
		// before the new fetch starts.
		StopAllCoroutines();
		StartCoroutine(LoadVideos(ch.id_channel));
	}

	private IEnumerator LoadVideos(int id_channel)
	{
		int tries = 0;

		while (true)
		{
			WWWForm form = new WWWForm();
			form.AddField("param", id_channel);
			WWW www = new WWW(URLManager.VideoDownloadURL, form);

			yield return www;
			// A reply that does not parse as JSON counts as a failure, just like a network error.
			// The first two failures each wait one second, and the third shows the message.
			if (www.error == null && ProcessJSONVideo(www.text))
			{
				yield break;
			}

			Debug.Log("ERROR: "+ www.error);
			tries++;
			if (tries >= 3) {
				MessageManager.ShowMessage("ERROR: Unable to fetch videos list. Please make sure you are connected to a WiFi Network and try again");
				yield break;
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	private bool ProcessJSONVideo(string js)
	{
		JSONNode N = JSON.Parse(js);
		// Text that is not JSON leaves the old list and thumbnails in place.
		if (N == null)
		{
			return false;
		}

		for (int i = 0; i < Elements.Count; i++) {
			Destroy(Elements[i]);
		}
		Elements.Clear();
		Videos.Clear();

		for (int i = 0; i < N.Count; i++)
		{
			APISystemManager.APIVideoElement n = new APISystemManager.APIVideoElement();

			n.title = N[i]["title"];
			n.description = N[i]["description"];
			n.url_video = N[i]["url_video"];
			n.url_thumb = N[i]["url_thumb"];
			n.stereo = N[i]["stereo"].AsInt;
			n.duration = N[i]["duration"];
			Videos.Add(n);

			GameObject go = Instantiate(ChannelLookUp.Instance.Element, ChannelLookUp.Instance.Parent);
			go.SetActive(true);
			Elements.Add(go);

			VideoThumbnailElement element = go.GetComponent<VideoThumbnailElement>();
			element.SetTitleID(n.title, i);
			element.SetDescription(n.description, n.duration);
			element.SetStereo(n.stereo == 1);
			element.SetSize(N[i]["size"].AsInt);
			StartCoroutine(GetThumb(n.url_thumb, element));
		}
		return true;
	}

	private IEnumerator GetThumb(string url, VideoThumbnailElement element)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.error == null)
		{
			element.SetThumbImage(www.texture);
		}
	}

	public void DownloadVideo (int ID) {

		APISystemManager.APIVideoElement v = Videos[ID];
		VideoManager.Instance.DownloadVideo(v.url_video, v.url_video, v.stereo == 1);
	}

}
