using UnityEngine;
using UnityEngine.UI;
using UnityEngine.VR;
using Xunit;

public class ViewerTests : SceneTest
{
	void Open()
	{
		StartServer();
		Start(() => Scenes.Viewer());
	}

	/// <summary>
	/// Thumbnails are the children of ChannelLookUp's Parent in list order, so index i is the i-th
	/// video shown.
	/// </summary>
	static VideoThumbnailElement Thumbnail(int i) => ChannelLookUp.Instance.Parent.GetChild(i).GetComponent<VideoThumbnailElement>();

	static string[] Titles => Enumerable.Range(0, ChannelLookUp.Instance.Parent.childCount).Select(i => Thumbnail(i).Title.text).ToArray();

	static string Message => Shown<Text>("Message")?.text;

	/// <summary>
	/// The URL form that the Player line reports for a file in the data folder.
	/// </summary>
	string File(string name) => "file:///" + DataFolder + "/" + name;

	[Fact]
	public void TheSampleChannelsVideosShowAtStart()
	{
		Open();
		Assert.Equal(new[] { "Basketball Court", "Stadium Tour", "Arena Still" }, Titles);
		VideoThumbnailElement first = Thumbnail(0);
		Assert.Equal("Basketball Court", first.Title2.text);
		// The description is cut to 16 characters, "Courtside view o", and joined to the duration
		// with " | ".
		Assert.Equal("Courtside view o | 02:30", first.ShortDescription.text);
		Assert.Equal("Description:\nCourtside view of a basketball game", first.LongDescription.text);
		Assert.True(first.stereo.activeSelf);
		Assert.False(Thumbnail(1).stereo.activeSelf);
		Assert.NotEqual("unknown size", first.size.text);
		Assert.NotNull(first.Thumb.texture);
		Assert.True(first.PlayButton.activeSelf);
		Assert.False(first.Loader.activeSelf);
	}

	[Fact]
	public void AChannelIsFoundByKeyword()
	{
		Open();
		// Matching ignores case, so TRAVEL finds the Travel channel's videos.
		Act("Search TRAVEL");
		Assert.Equal(new[] { "Beach Sunset", "City Walk", "Harbour Still" }, Titles);
		Act("Search basketball");
		Assert.Equal("Basketball Court", Titles[0]);
		// A search with no match shows an error and keeps the three videos already listed.
		Act("Search nothing");
		Assert.Equal("ERROR: No channel found for \"nothing\". Try a different keyword.", Message);
		Assert.Equal(3, Titles.Length);
		// With a video list that is not JSON, even a matching search leaves the previous list in
		// place.
		URLManager.VideoDownloadURL = ServerFile("videos", "<html>Error</html>");
		Act("Search travel");
		Assert.Equal(NoVideos, Message);
		Assert.Equal("Basketball Court", Titles[0]);
	}

	[Fact]
	public void AStereoVideoDownloadsAndPlaysInVR()
	{
		Open();
		Act("Play 0");
		Assert.NotNull(Host.Find("PlayOptions"));
		Act("VR");
		// The whole 48-byte media file is saved into the data folder before it plays.
		Assert.Equal(48, new FileInfo(Path.Combine(DataFolder, "court_stereo.mp4")).Length);
		Assert.Equal("Player player playing " + File("court_stereo.mp4") + " at 0 ms", Line("Player"));
		// A stereo video is split into top and bottom halves: each eye shows half the height, the
		// right eye is offset by half, and the two eyes use layers 9 and 8.
		Assert.Equal("EyeL layer 9 scale (1, 0.5) offset (0, 0)", Line("EyeL"));
		Assert.Equal("EyeR layer 8 scale (1, 0.5) offset (0, 0.5)", Line("EyeR"));
		Assert.Equal("DownloadFill fill 1", Line("DownloadFill"));
		Assert.True(VRSettings.enabled);
	}

	[Fact]
	public void AMonoVideoPlaysOnOneEyeAndAStillShowsItsTexture()
	{
		Open();
		Act("Play 1", "NoVR");
		Assert.Equal("Player player playing " + File("stadium_mono.mp4") + " at 0 ms", Line("Player"));
		Assert.Equal("EyeL layer 0 scale (1, 1) offset (0, 0)", Line("EyeL"));
		// Mono playback builds no right eye and leaves VR off.
		Assert.Null(Host.Find("VRModeR"));
		Assert.False(VRSettings.enabled);
		Act("Play 2", "NoVR");
		// Picking a still stops the player, which keeps the previous file, and puts the 141-byte
		// image on the left eye as a texture.
		Assert.Equal("Player player stopped " + File("stadium_mono.mp4") + " at 0 ms", Line("Player"));
		Assert.Equal("EyeL layer 0 scale (1, 1) offset (0, 0) texture 141 bytes", Line("EyeL"));
	}

	[Fact]
	public void ACachedCopyIsPlayedWithoutARequestAndAnImageCountsAsAStill()
	{
		Scenes.Viewer();
		Host.Load();
		Host.Frame();
		// No server runs here, so any request would fail and the result must come from these
		// cached files; they are written after the first frame because the viewer empties its data
		// folder at start.
		System.IO.File.WriteAllText(Path.Combine(DataFolder, "clip.mp4"), "cached");
		System.IO.File.WriteAllText(Path.Combine(DataFolder, "PANO.JPG"), "cached still");
		VideoManager.Instance.DownloadVideo("http://api.videochannels.example/media/PANO.JPG", "PANO.JPG", false);
		Scenes.Act("NoVR");
		Host.Run(0.5f);
		// 12 bytes is the length of "cached still", so the cached copy was read, and the
		// upper-case JPG counts as a still.
		Assert.Equal("EyeL layer 0 scale (1, 1) offset (0, 0) texture 12 bytes", Line("EyeL"));
		VideoManager.Instance.DownloadVideo("http://api.videochannels.example/media/clip.mp4", "clip.mp4", true);
		Scenes.Act("VR");
		Assert.Equal("Player player playing " + File("clip.mp4") + " at 0 ms", Line("Player"));
		// The cached clip is played as it is and is not overwritten.
		Assert.Equal("cached", System.IO.File.ReadAllText(Path.Combine(DataFolder, "clip.mp4")));
	}

	[Fact]
	public void ADownloadFailingThreeTimesShowsAMessageAndClosesTheMenu()
	{
		Open();
		// missing.mp4 is not among the server's media, so the server answers not found.
		VideoManager.Instance.DownloadVideo("http://api.videochannels.example/media/missing.mp4", "missing.mp4", false);
		Act("NoVR");
		Assert.Equal("ERROR: Unable to download video. Please make sure you are connected to a WiFi Network and try again", Message);
		// After the failure the download menu closes and the player holds nothing.
		Assert.Null(Host.Find("DownloadMenu"));
		Assert.Equal("Player player unloaded", Line("Player"));
	}

	[Fact]
	public void TheDemoPlays()
	{
		Open();
		Act("Play 2", "NoVR", "Demo", "VR");
		// The demo plays a bare file name, not a URL in the data folder.
		Assert.Equal("Player player playing bball_48.mp4 at 0 ms", Line("Player"));
		Assert.True(VRSettings.enabled);
	}

	[Fact]
	public void ATapPausesAndResumes()
	{
		Open();
		// A tap during playback pauses, and a second tap resumes.
		Act("Demo", "VR", "tap");
		Assert.Equal("Player player paused bball_48.mp4 at 0 ms", Line("Player"));
		Act("tap");
		Assert.Equal("Player player playing bball_48.mp4 at 0 ms", Line("Player"));
	}

	[Fact]
	public void StopStopsAndUnloads()
	{
		Open();
		// After Stop the player is unloaded, and a later tap does not start it again.
		Act("Demo", "VR", "Stop", "tap");
		Assert.Equal("Player player unloaded", Line("Player"));
	}

	[Fact]
	public void TheDataFolderIsEmptiedAtStartAndOnQuit()
	{
		// A file placed before start must be gone once the scene has opened.
		System.IO.File.WriteAllText(Path.Combine(DataFolder, "old.mp4"), "old");
		Open();
		Assert.Empty(Directory.GetFiles(DataFolder));
		Act("Play 1", "NoVR");
		// One mono video leaves just its downloaded file; GetFiles looks only at the top level, so
		// the server sub-folder made by ServerFile is not counted.
		Assert.Single(Directory.GetFiles(DataFolder));
		Act("Quit");
		Assert.True(Host.quit);
		Assert.Empty(Directory.GetFiles(DataFolder));
	}

	[Fact]
	public void TheCanvasTakesTheScreensRatioTurned()
	{
		Scenes.Viewer();
		Host.Load();
		Host.Frame();
		// 1777.78 over 1000 is 16:9, with the canvas turned 90 degrees about z.
		Assert.Equal("Canvas size (1000, 1777.78) rotation (0, 0, 90)", Line("Canvas"));
	}

	[Fact]
	public void ThumbnailRules()
	{
		Scenes.Viewer();
		Host.Load();
		VideoThumbnailElement thumbnail = ChannelLookUp.Instance.Element.GetComponent<VideoThumbnailElement>();
		// 1572864 bytes is 1.5 × 1048576, so it shows as 1.5 MB, and 0 bytes shows unknown size.
		thumbnail.SetSize(1572864);
		Assert.Equal("1.5 MB", thumbnail.size.text);
		thumbnail.SetSize(0);
		Assert.Equal("unknown size", thumbnail.size.text);
		thumbnail.SetDescription("Short", "01:00");
		Assert.Equal("Short | 01:00", thumbnail.ShortDescription.text);
		// Setting title and id hides the play button until a thumbnail image is set.
		thumbnail.SetTitleID("Title", 0);
		Assert.False(thumbnail.PlayButton.activeSelf);
		thumbnail.SetThumbImage(new Texture2D());
		Assert.True(thumbnail.PlayButton.activeSelf);
	}
}
