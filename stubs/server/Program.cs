// Stand-in for the channel server's PHP API (api.videochannels.example): the programs reach it as their HTTP
// proxy and it routes by path. Seeded from data.json and kept in memory; media files from media/.
using System.Text.Json.Nodes;

WebApplication app = WebApplication.CreateBuilder(args).Build();
string dir = AppContext.BaseDirectory;
JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "data.json")));
JsonArray channels = data["channels"].AsArray();
JsonArray videos = data["videos"].AsArray();

JsonNode Find(JsonArray list, string key, string id) => list.FirstOrDefault(n => n[key].ToString() == id);
string Media(string url) => Path.Combine(dir, "media", Path.GetFileName(url));

// Answers 1 when the change is done, 0 for an unknown video or channel.
void Change(string path, Func<IFormCollection, bool> change) =>
	app.MapPost(path, async (HttpRequest request) =>
	{
		IFormCollection form = await request.ReadFormAsync();
		lock (data)
			return change(form) ? "1" : "0";
	});

app.MapGet("/channels.php", () =>
{
	lock (data)
		return Results.Content(channels.ToJsonString(), "application/json");
});

app.MapPost("/videos.php", async (HttpRequest request) =>
{
	string id = (await request.ReadFormAsync())["param"];
	lock (data)
	{
		JsonArray list = new();
		foreach (JsonNode video in videos.Where(v => v["id_channel"].ToString() == id))
		{
			JsonNode v = video.DeepClone();
			FileInfo file = new(Media((string)video["url_video"]));
			v["size"] = file.Exists ? file.Length : 0;
			list.Add(v);
		}
		return Results.Content(list.ToJsonString(), "application/json");
	}
});

Change("/editvideo.php", form =>
{
	JsonNode video = Find(videos, "id_video", form["idvideo"]);
	if (video == null || Find(channels, "id_channel", form["channel"]) == null)
		return false;
	video["title"] = form["title"].ToString();
	video["description"] = form["description"].ToString();
	video["url_video"] = form["url"].ToString();
	video["duration"] = form["duration"].ToString();
	video["url_thumb"] = form["thumb"].ToString();
	video["stereo"] = int.Parse(form["stereo"]);
	video["id_channel"] = int.Parse(form["channel"]);
	return true;
});

Change("/deletevideo.php", form => videos.Remove(Find(videos, "id_video", form["idvideo"])));

Change("/migratevideo.php", form =>
{
	JsonNode video = Find(videos, "id_video", form["id_video"]);
	if (video == null || Find(channels, "id_channel", form["id_channel"]) == null)
		return false;
	video["id_channel"] = int.Parse(form["id_channel"]);
	return true;
});

app.MapGet("/media/{file}", (string file) => File.Exists(Media(file)) ? Results.File(Media(file)) : Results.NotFound());

app.Run(app.Configuration["urls"] ?? "http://127.0.0.1:8080");
