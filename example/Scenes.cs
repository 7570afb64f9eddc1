// The scenes as the editor would build them: GameObjects, components, wired fields and events. Also reads
// the user's actions, one a line: "NAME [VALUE]".
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	/// <summary>
	/// Objects start active unless told otherwise. SetActive here wakes nothing, because the host
	/// sends Awake and OnEnable only after Load has run.
	/// </summary>
	static GameObject Make(string name, Transform parent, bool active = true)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.SetActive(active);
		return g;
	}

	/// <summary>
	/// Each component lives on its own child object called name, and that is the name Act and
	/// Host.Find use to reach it.
	/// </summary>
	static T Add<T>(string name, Transform parent) where T : Component, new()
	{
		return Make(name, parent).AddComponent<T>();
	}

	static void Button(string name, Transform parent, Action click)
	{
		Add<Button>(name, parent).onClick.AddListener(click);
	}

	/// <summary>
	/// The new index from onValueChanged is dropped, since changed takes no argument.
	/// </summary>
	static Dropdown Drop(string name, Transform parent, Action changed)
	{
		Dropdown d = Add<Dropdown>(name, parent);
		d.onValueChanged.AddListener(value => changed());
		return d;
	}

	static void Messages(Transform parent)
	{
		MessageManager messages = Add<MessageManager>("Messages", parent);
		// The panel starts hidden, so its text and OK button are out of Find's reach until
		// MessageManager.Show activates it.
		messages.MessagePanel = Make("MessagePanel", messages.transform, false);
		messages.MessageText = Add<Text>("Message", messages.MessagePanel.transform);
		Button("OK", messages.MessagePanel.transform, () => messages.MessagePanel.SetActive(false));
	}

	public static void Admin()
	{
		// Reset first, so that no object from an earlier scene stays in the host's list.
		Host.Reset();
		Transform canvas = Make("Canvas", null).transform;
		Transform menu = Make("Menu", canvas).transform;
		APISystemManager system = Add<APISystemManager>("System", canvas);

		APIEditVideoManager edit = Add<APIEditVideoManager>("EditPanel", canvas);
		Transform e = edit.transform;
		edit.ChannelOrigin = Drop("ChannelOrigin", e, edit.OriginDropsChanged);
		edit.VideoToEdit = Drop("VideoToEdit", e, edit.VideoDropChanged);
		edit.VideoIDText = Add<Text>("VideoID", e);
		edit.TitleField = Add<InputField>("TitleField", e);
		edit.DescriptionField = Add<InputField>("DescriptionField", e);
		edit.DurationField = Add<InputField>("DurationField", e);
		edit.URLVideoField = Add<InputField>("URLVideoField", e);
		edit.URLThumbField = Add<InputField>("URLThumbField", e);
		edit.StereoModeToggle = Add<Toggle>("StereoModeToggle", e);
		edit.Blocker = Make("Blocker", e);
		Button("Save", e, edit.Save);
		Button("Delete", e, edit.Delete);
		Button("Close", e, () => edit.gameObject.SetActive(false));
		// Hidden until something activates it. Yes closes it before YesDelete runs; No just closes
		// it.
		edit.DeleteSure = Make("DeleteSure", e, false);
		Button("Yes", edit.DeleteSure.transform, () => { edit.DeleteSure.SetActive(false); edit.YesDelete(); });
		Button("No", edit.DeleteSure.transform, () => edit.DeleteSure.SetActive(false));
		// Deactivated before Load, so the panel's Awake and OnEnable run only when the Edit button
		// opens it, and none of its controls can be found until then.
		edit.gameObject.SetActive(false);

		APIMigrateVideoManager migrate = Add<APIMigrateVideoManager>("MigratePanel", canvas);
		Transform m = migrate.transform;
		migrate.ChannelOrigin = Drop("MigrateOrigin", m, migrate.OriginDropsChanged);
		migrate.VideoToMigrate = Drop("VideoToMigrate", m, migrate.VideoDropChanged);
		migrate.thumb = Add<RawImage>("Thumb", m);
		migrate.ChannelDestiny = Drop("ChannelDestiny", m, migrate.DestinyDropsChanged);
		Button("MigrateSave", m, migrate.Save);
		Button("MigrateClose", m, () => migrate.gameObject.SetActive(false));
		migrate.gameObject.SetActive(false);

		Button("Edit", menu, () => edit.gameObject.SetActive(true));
		Button("Migrate", menu, () => migrate.gameObject.SetActive(true));
		Button("Quit", menu, system.QuitApp);

		Loader loader = Add<Loader>("Loading", canvas);
		loader.LoaderPanel = Make("LoaderPanel", loader.transform, false);
		loader.LogText = Add<Text>("Log", loader.LoaderPanel.transform);
		Messages(canvas);
	}

	public static void Viewer(string sampleKeyword = "sports")
	{
		Host.Reset();
		Add<MediaPlayerCtrl>("Player", null);
		Add<VRManager>("VRManager", null);
		VideoManager video = Add<VideoManager>("VideoManager", null);
		video.VRMode = Make("VRMode", null, false);
		video.EyeL = Add<MeshRenderer>("EyeL", video.VRMode.transform);
		video.VRModeR = Make("VRModeR", null, false);
		video.EyeR = Add<MeshRenderer>("EyeR", video.VRModeR.transform);

		// Created with a RectTransform, unlike the other objects, so the printed screen shows its
		// size and rotation.
		GameObject canvasObject = new GameObject("Canvas", typeof(RectTransform));
		canvasObject.AddComponent<CanvasCamera>();
		Transform canvas = canvasObject.transform;
		ChannelSearch search = Add<ChannelSearch>("SearchBar", canvas);
		// Finishing an edit of the Search field runs the search with the typed text; Act raises
		// onEndEdit for that.
		Add<InputField>("Search", search.transform).onEndEdit.AddListener(search.Search);
		Add<SampleChannel>("SampleChannel", canvas).Keyword = sampleKeyword;
		ChannelLookUp lookUp = Add<ChannelLookUp>("Channels", canvas);
		lookUp.Parent = Make("List", lookUp.transform).transform;
		// The template sits beside List, not inside it, so List holds only the clones and Play N
		// counts from the first clone.
		lookUp.Element = Thumbnail(lookUp.transform);

		video.PlayOptions = Make("PlayOptions", canvas, false);
		Button("VR", video.PlayOptions.transform, () => video.SelectViewOption(true));
		Button("NoVR", video.PlayOptions.transform, () => video.SelectViewOption(false));
		video.DownloadMenu = Make("DownloadMenu", canvas, false);
		video.DownloadFill = Add<Image>("DownloadFill", video.DownloadMenu.transform);
		Button("Demo", canvas, video.PlayDemo);
		Button("Stop", canvas, video.Stop);
		Button("Quit", canvas, Application.Quit);
		Messages(canvas);
	}

	// The hidden template that ChannelSearch clones for each video.
	static GameObject Thumbnail(Transform parent)
	{
		VideoThumbnailElement t = Add<VideoThumbnailElement>("Thumbnail", parent);
		Transform p = t.transform;
		t.Thumb = Add<RawImage>("Thumb", p);
		t.Title = Add<Text>("Title", p);
		t.Title2 = Add<Text>("Title2", p);
		t.ShortDescription = Add<Text>("ShortDescription", p);
		t.LongDescription = Add<Text>("LongDescription", p);
		t.size = Add<Text>("Size", p);
		t.stereo = Make("Stereo", p);
		t.Loader = Make("Loader", p);
		t.PlayButton = Add<Button>("PlayButton", p).gameObject;
		// Hidden so that Load wakes none of its behaviours; ChannelSearch activates each clone it
		// makes.
		t.gameObject.SetActive(false);
		return t.gameObject;
	}

	// A dropdown and an option index picks it; a field and text types it; a toggle and on/off sets it;
	// a button presses it; "tap" taps the screen; "Play N" presses the play button of the N-th thumbnail.
	public static void Act(string line)
	{
		// Split into at most two parts, so the value may contain spaces: "TitleField My video"
		// gives the name TitleField and the value My video.
		string[] words = line.Split(' ', 2);
		string value = words.Length > 1 ? words[1] : "";
		if (words[0] == "tap")
		{
			// The tap becomes a press of mouse button 0 during the next frame only.
			Host.Tap();
			return;
		}
		if (words[0] == "Play")
		{
			// A value that is not a number throws FormatException, and an index outside the clones
			// throws ArgumentOutOfRangeException. Main reports both and carries on.
			VideoThumbnailElement thumbnail = ChannelLookUp.Instance.Parent.GetChild(int.Parse(value)).GetComponent<VideoThumbnailElement>();
			if (!thumbnail.PlayButton.activeSelf)
				throw new ArgumentException("Thumbnail " + value + " has no play button yet.");
			thumbnail.DownloadVideo();
			return;
		}
		// Only active objects count, so a control inside a closed panel gives this error.
		GameObject g = Host.Find(words[0]) ?? throw new ArgumentException("Nothing named " + words[0] + " is on the screen.");
		// The controls are checked in this order, and an object with none of them is left as it
		// is. A dropdown fires its handler only when the index changes; with four options, 7 picks
		// index 3.
		if (g.GetComponent<Dropdown>() is Dropdown dropdown)
			dropdown.value = int.Parse(value);
		else if (g.GetComponent<InputField>() is InputField field)
		{
			field.text = value;
			// Setting text alone fires no event, so the end of editing is raised by hand.
			field.onEndEdit.Invoke(value);
		}
		else if (g.GetComponent<Toggle>() is Toggle toggle)
			toggle.isOn = value == "on";
		else
			g.GetComponent<Button>()?.onClick.Invoke();
	}
}
