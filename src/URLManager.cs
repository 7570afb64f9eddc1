/// <summary>
/// Holds the channel-list and video-list endpoints as static, reassignable strings.
/// </summary>
public class URLManager {

	public static string ChannelLoadURL = "http://api.videochannels.example/channels.php";
	public static string VideoDownloadURL = "http://api.videochannels.example/videos.php";

}
