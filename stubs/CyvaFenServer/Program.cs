// Plain stand-in of the game's level-sharing server: an HttpListener on 127.0.0.1:PORT answering
// "POST /NAME" JSON requests, with the levels kept in memory. Uploads wait as pending until the
// operator types "approve ID" or "reject ID REASON" on standard input; "list" and "quit" too.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

// In-process use (tests): new LevelServer(port), Command("approve ID"), Stop().
public sealed class LevelServer
{
	const int PageSize = 10;
	readonly List<Level> levels = new List<Level>();
	readonly HttpListener listener = new HttpListener();
	int uploads = 0;

	public static void Main(string[] args)
	{
		int port = 8085;
		for (int i = 0; i < args.Length - 1; i++)
		{
			if (args[i] == "--port")
			{
				port = int.Parse(args[i + 1]);
			}
		}
		LevelServer server = new LevelServer(port);
		Console.WriteLine("Level server listening on http://127.0.0.1:" + port + "/ (approve ID | reject ID REASON | list | quit)");
		string line;
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			server.Command(line);
		}
		if (line == null)
		{
			Thread.Sleep(Timeout.Infinite);
		}
	}

	public LevelServer(int port)
	{
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public void Stop()
	{
		listener.Close();
	}

	void Serve()
	{
		while (true)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
			{
				return;
			}
			string name = context.Request.Url.AbsolutePath.Trim('/');
			JsonObject body = null;
			try
			{
				body = JsonNode.Parse(new StreamReader(context.Request.InputStream).ReadToEnd()) as JsonObject;
			}
			catch (JsonException)
			{
			}
			(int code, JsonObject answer) = (400, Fail("Bad request."));
			if (context.Request.HttpMethod == "POST" && body != null)
			{
				lock (levels)
				{
					(code, answer) = Answer(name, body, Str(body, "UserId"));
				}
			}
			Console.WriteLine(context.Request.HttpMethod + " /" + name + " user=" + (body == null ? "" : Str(body, "UserId")) + " -> " + code);
			byte[] bytes = Encoding.UTF8.GetBytes(answer.ToJsonString());
			context.Response.StatusCode = code;
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
	}

	(int, JsonObject) Answer(string name, JsonObject body, string user)
	{
		Level level = levels.FirstOrDefault(l => l.Id == Str(body, "Id"));
		bool visible = level != null && (level.Status == 1 || level.Owner == user);
		switch (name)
		{
			case "register":
				return (200, new JsonObject { ["success"] = true });
			case "goolevelupload":
				if (level != null && level.Owner != user)
				{
					return (200, new JsonObject { ["success"] = false, ["reason"] = " The level belongs to another user." });
				}
				if (level == null)
				{
					level = new Level { Id = Str(body, "Id"), Owner = user };
					levels.Add(level);
				}
				level.Name = Str(body, "LevelName");
				level.Author = Str(body, "Author");
				level.Header = Str(body, "LevelHeader");
				level.Data = Str(body, "LevelData");
				level.Thumbnail = Str(body, "ThumbnailData");
				(level.Status, level.Reason, level.Order) = (0, string.Empty, ++uploads);
				return (200, new JsonObject { ["success"] = true, ["message"] = " It waits for approval." });
			case "goolevelsget":
				string nameFilter = Str(body, "levelNameFilter");
				string authorFilter = Str(body, "authorFilter");
				IEnumerable<Level> list = levels.Where(l => l.Status == 1
					&& l.Name.Contains(nameFilter, StringComparison.OrdinalIgnoreCase)
					&& l.Author.Contains(authorFilter, StringComparison.OrdinalIgnoreCase))
					.OrderByDescending(l => l.Order);
				switch (Int(body, "sorting"))
				{
					case 1: list = list.OrderByDescending(l => l.AverageRating); break;
					case 2: list = list.OrderBy(l => l.Name, StringComparer.OrdinalIgnoreCase); break;
					case 3: list = list.OrderBy(l => l.Author, StringComparer.OrdinalIgnoreCase); break;
				}
				int totalPages = Math.Max(1, (list.Count() + PageSize - 1) / PageSize);
				int page = Math.Clamp(Int(body, "pageIndex"), 0, totalPages - 1);
				var rows = new JsonArray();
				foreach (Level l in list.Skip(page * PageSize).Take(PageSize))
				{
					rows.Add(new JsonObject { ["Owned"] = l.Owner == user, ["AverageRating"] = l.AverageRating,
						["AverageDifficulty"] = l.AverageDifficulty, ["Author"] = l.Author, ["LevelHeader"] = l.Header });
				}
				return (200, new JsonObject { ["gooLevels"] = rows, ["totalPages"] = totalPages, ["pageIndex"] = page });
			case "gooLeveldownload":
				return visible ? (200, new JsonObject { ["LevelData"] = level.Data }) : (404, Fail("No such level."));
			case "goolevelthumbnail":
				return visible ? (200, new JsonObject { ["ThumbnailData"] = level.Thumbnail }) : (404, Fail("No such level."));
			case "goolevelstatus":
				var results = new JsonArray();
				foreach (Level l in levels.Where(l => l.Owner == user).OrderBy(l => l.Order))
				{
					results.Add(new JsonObject { ["Id"] = l.Id, ["Status"] = l.Status, ["Reason"] = l.Reason });
				}
				return (200, new JsonObject { ["results"] = results });
			case "goolevelremove":
				if (level == null || level.Owner != user)
				{
					return (404, Fail("No such level of yours."));
				}
				levels.Remove(level);
				return (200, new JsonObject { ["success"] = true });
			case "goolevelrate":
				int rating = Int(body, "Rating"), difficulty = Int(body, "Difficulty");
				if (!visible || rating < 1 || rating > 5 || difficulty < 1 || difficulty > 5)
				{
					return (400, Fail("Rate a listed level from 1 to 5."));
				}
				level.Ratings[user] = (rating, difficulty);
				return (200, new JsonObject { ["success"] = true, ["AverageRating"] = level.AverageRating, ["AverageDifficulty"] = level.AverageDifficulty });
		}
		return (404, Fail("Unknown request " + name + "."));
	}

	public void Command(string line)
	{
		string[] parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		lock (levels)
		{
			Level level = parts.Length > 1 ? levels.FirstOrDefault(l => l.Id == parts[1]) : null;
			string command = parts.Length == 0 ? string.Empty : parts[0];
			if (command == "list")
			{
				foreach (Level l in levels)
				{
					Console.WriteLine(l.Id + " status=" + l.Status + " name=\"" + l.Name + "\" author=\"" + l.Author + "\" owner=" + l.Owner + " rating=" + l.AverageRating + " difficulty=" + l.AverageDifficulty);
				}
			}
			else if ((command == "approve" || command == "reject") && level != null)
			{
				level.Status = command == "approve" ? 1 : 2;
				level.Reason = command == "reject" && parts.Length > 2 ? parts[2] : string.Empty;
				Console.WriteLine(level.Id + " " + command + (command == "approve" ? "d" : "ed"));
			}
			else if (command == "approve" || command == "reject")
			{
				Console.WriteLine("No level " + (parts.Length > 1 ? parts[1] : string.Empty));
			}
			else if (command.Length > 0)
			{
				Console.WriteLine("Commands: approve ID | reject ID REASON | list | quit");
			}
		}
	}

	static JsonObject Fail(string reason)
	{
		return new JsonObject { ["success"] = false, ["reason"] = reason };
	}

	static string Str(JsonObject body, string name)
	{
		return body[name] is JsonValue v && v.TryGetValue(out string s) ? s : string.Empty;
	}

	static int Int(JsonObject body, string name)
	{
		return body[name] is JsonValue v && v.TryGetValue(out int i) ? i : 0;
	}

	class Level
	{
		public string Id, Owner, Author, Name, Header, Data, Thumbnail, Reason;
		public int Status, Order;
		public Dictionary<string, (int Rating, int Difficulty)> Ratings = new Dictionary<string, (int, int)>();
		public double AverageRating => Ratings.Count == 0 ? 0 : Ratings.Values.Average(r => r.Rating);
		public double AverageDifficulty => Ratings.Count == 0 ? 0 : Ratings.Values.Average(r => r.Difficulty);
	}
}
