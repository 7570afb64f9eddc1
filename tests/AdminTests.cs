using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdminTests : SceneTest
{
	const string NoConnection = "ERROR: No internet connection available. Please make sure you are connected to a WiFi Network and try again.";

	void Open()
	{
		StartServer();
		Start(Scenes.Admin);
	}

	/// <summary>
	/// Null while no object named Message is found, which is how the tests see a message that was
	/// dismissed.
	/// </summary>
	static string Message => Shown<Text>("Message")?.text;

	/// <summary>
	/// Joins every option text, placeholder included, so a whole list compares as one string.
	/// </summary>
	static string Options(string dropdown) => string.Join(", ", Shown<Dropdown>(dropdown).options.Select(o => o.text));

	[Fact]
	public void ChannelsLoadAtStart()
	{
		Open();
		// The loading panel is gone once the channels have arrived, and the log keeps the last
		// channel loaded.
		Assert.Null(Host.Find("LoaderPanel"));
		Assert.Equal("ChannelLoaded: Nature", Loader.Instance.LogText.text);
		Act("Edit");
		Assert.Equal("- Select Channel -, Sports, Travel, Nature", Options("ChannelOrigin"));
	}

	[Fact]
	public void AChannelListThatIsNotJsonIsFetchedAgain()
	{
		// Points the channel list at a local file whose body is HTML instead of JSON; Dispose
		// restores the URL.
		URLManager.ChannelLoadURL = ServerFile("channels", "<html>Error</html>");
		Scenes.Admin();
		Host.Load();
		Host.Run(1.5f);
		Assert.NotNull(Host.Find("LoaderPanel"));
		// Overwrites the same file with valid JSON, so the next fetch seen during the following
		// run finds one Sports channel.
		ServerFile("channels", "[{\"id_channel\": 1, \"name\": \"Sports\", \"keywords\": \"sports\"}]");
		Host.Run(3);
		Assert.Null(Host.Find("LoaderPanel"));
		Assert.Equal("ChannelLoaded: Sports", Loader.Instance.LogText.text);
	}

	[Fact]
	public void WithoutServerTheNoConnectionMessageShowsAndLoadingIsRetried()
	{
		// No StartServer here, so every request goes to the closed port chosen in the SceneTest
		// constructor.
		Scenes.Admin();
		Host.Load();
		Assert.False(Host.Run(1.5f));
		Assert.Equal(NoConnection, Message);
		Assert.Equal("Attepmting to connect...", Shown<Text>("Log").text);
		Scenes.Act("OK");
		Assert.Null(Message);
		// OK closed the message, and after another 1.5 of run time it is shown again by the next
		// attempt.
		Host.Run(1.5f);
		Assert.Equal(NoConnection, Message);
	}

	[Fact]
	public void PickingAChannelListsItsVideos()
	{
		Open();
		// Option 2 after the placeholder at 0 is Travel, as the list in ChannelsLoadAtStart shows.
		Act("Edit", "ChannelOrigin 2");
		Assert.Equal("- Select Video -, Beach Sunset, City Walk, Harbour Still", Options("VideoToEdit"));
		// Picked again before the first list came: only the last pick's videos.
		Scenes.Act("ChannelOrigin 1");
		Act("ChannelOrigin 3");
		Assert.Equal("- Select Video -, Forest Trail, Waterfall, Summit Still", Options("VideoToEdit"));
		// A video list that is not JSON reports NoVideos and leaves only the placeholder.
		URLManager.VideoDownloadURL = ServerFile("videos", "<html>Error</html>");
		Act("ChannelOrigin 1");
		Assert.Equal(NoVideos, Message);
		Assert.Equal("- Select Video -", Options("VideoToEdit"));
	}

	[Fact]
	public void EditingAVideoSavesItOnTheServer()
	{
		Open();
		Act("Edit", "ChannelOrigin 1", "VideoToEdit 1");
		Assert.Equal("Basketball Court", Shown<InputField>("TitleField").text);
		Assert.True(Shown<Toggle>("StereoModeToggle").isOn);
		// Types a new title and saves, then the server's own video list is read to find it.
		Act("TitleField Court Side", "Save");
		Assert.Equal("Video Edited Successfuly", Message);
		Assert.Null(Host.Find("EditPanel"));
		Assert.Contains("\"title\":\"Court Side\"", Post("videos.php", "param=1"));
	}

	[Fact]
	public void BadFieldsAreReportedAndNothingIsSent()
	{
		Open();
		// An empty title, the description x and a seven-character duration are all refused, and
		// the message lists them in duration, title, description order.
		Act("Edit", "ChannelOrigin 1", "VideoToEdit 1", "TitleField ", "DescriptionField x", "DurationField 123:456", "Save");
		const string errors = "ERROR: Duration field is too long. Max lenght 5. Example: 00:00 (mm:ss)\n"
			+ "ERROR: Title field is invalid. Try a different name.\n"
			+ "ERROR: Description field is invalid. Try a different value.\n";
		Assert.Equal(errors, Message);
		Assert.NotNull(Host.Find("EditPanel"));
		// The server still holds the old title, so nothing was posted.
		Assert.Contains("\"title\":\"Basketball Court\"", Post("videos.php", "param=1"));
	}

	[Fact]
	public void AnEditTheServerRefusesIsTriedThreeTimes()
	{
		Open();
		Act("Edit", "ChannelOrigin 1", "VideoToEdit 1");
		// Deleting video 1 directly on the server makes editvideo.php find no video and answer 0.
		Assert.Equal("1", Post("deletevideo.php", "idvideo=1"));
		Act("Save");
		Assert.Equal("ERROR: Video could not be Edited. Check connection and try again.", Message);
		Assert.Equal("Connection returned 0...", Loader.Instance.LogText.text);
		Assert.NotNull(Host.Find("EditPanel"));
	}

	[Fact]
	public void AVideoIsDeletedAfterConfirmation()
	{
		Open();
		Act("Edit", "ChannelOrigin 1", "VideoToEdit 2", "Delete");
		// Delete alone sends nothing: the video stays on the server until Yes confirms.
		Assert.Contains("Stadium Tour", Post("videos.php", "param=1"));
		Act("Yes");
		Assert.Equal("Video Deleted Successfuly", Message);
		Assert.DoesNotContain("Stadium Tour", Post("videos.php", "param=1"));
	}

	[Fact]
	public void AVideoMovesToAnotherChannelButNotToItsOwn()
	{
		Open();
		// Destination 1 is Sports, the video's own channel, so the move is refused and the video
		// stays there.
		Act("Migrate", "MigrateOrigin 1", "VideoToMigrate 2", "ChannelDestiny 1", "MigrateSave");
		Assert.Equal("Can't Migrate video. Check Channel destination.", Message);
		Assert.Contains("Stadium Tour", Post("videos.php", "param=1"));
		// Channel 3 is accepted, after which the server lists the video under id 3 and no longer
		// under 1.
		Act("ChannelDestiny 3", "MigrateSave");
		Assert.Equal("Video Migrated Successfuly", Message);
		Assert.DoesNotContain("Stadium Tour", Post("videos.php", "param=1"));
		Assert.Contains("Stadium Tour", Post("videos.php", "param=3"));
	}

	[Fact]
	public void QuitEndsTheProgram()
	{
		Scenes.Admin();
		Host.Load();
		Host.Frame();
		// Quit needs no server, and Host.quit records that the program asked to end.
		Scenes.Act("Quit");
		Assert.True(Host.quit);
	}
}
