/*
 * Drives the editor lobby with scripted player commands (clicks, typing, waits) and checks both
 * the on-screen text and the level files saved in each user's data folder. Each test takes a free
 * port, and the constructor starts an in-process level server on it; Dispose stops that server
 * before the base cleanup. Tests approve or reject uploads by sending text commands to that
 * server. Lobby opens a user's lobby, New creates a level, Upload sends the selected level and
 * returns its id, and Share chains these for user alice and approves the result. Header splits a
 * saved level file into its parsed header and the bytes that follow it.
 */
using System.IO;
using System.Linq;
using GooPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Goo.Tests
{
	// The editor lobby through the player, beside the level server stand-in run in-process.
	public class LobbyTests : GameTest
	{
		readonly string _url;
		readonly LevelServer _server;

		public LobbyTests()
		{
			// The port is taken once, so the URL given to each Player and the port the server
			// listens on are the same.
			int port = FreePort();
			_url = "http://127.0.0.1:" + port;
			_server = new LevelServer(port);
		}

		public override void Dispose()
		{
			_server.Stop();
			base.Dispose();
		}

		// The lobby of a user (own data folder, so own user id), against the test server unless told.
		SFEditorLobby Lobby(string user, bool server = true)
		{
			// Assigning _p replaces the running player, so a second call in the same test reopens
			// the lobby from what was saved. With server false the player gets a null URL, so any
			// online action fails to connect.
			_p = new Player(Path.Combine(_dir, user), server ? _url : null);
			Run("click EditorButton", "wait 2");
			// The lobby is looked up by type after the two-second wait, so one lobby object is
			// expected to exist.
			return UnityEngine.Object.FindObjectOfType<SFEditorLobby>();
		}

		static bool Shown(string name) { return GameObject.Find(name) != null; }

		static string[] Names(SFEditorLobby lobby) { return lobby.Levels.Select(l => l.Name).ToArray(); }

		void New(string name) { Run("click NewLevelButton", "type LevelNameField " + name, "click PropertiesOk"); }

		// Uploads the selected level, giving a user name if asked; returns its id.
		string Upload()
		{
			SFEditorLobby lobby = UnityEngine.Object.FindObjectOfType<SFEditorLobby>();
			// The id is read before uploading, by matching the name shown in LevelNameText; Single
			// throws if no level, or more than one, has that name.
			string id = lobby.Levels.Single(l => l.Name == Text("LevelNameText")).Id;
			Run("click UploadButton", "click OkButton");
			// The name prompt appears only when this data folder has no user name yet, so later
			// uploads by the same user skip it.
			if (Shown("UserNameField"))
				Run("type UserNameField Alice", "click UserNameOk");
			Assert.Equal("Level Upload Successful. It waits for approval.", Text("MessageText"));
			Run("click OkButton");
			return id;
		}

		// A level of user alice, edited by the given commands, uploaded and approved.
		void Share(string name, params string[] edit)
		{
			Lobby("alice");
			New(name);
			Run(edit);
			// Upload returns the level id, and "approve <id>" makes that level appear in the
			// online lists.
			_server.Command("approve " + Upload());
		}

		/// <summary>
		/// Parses the header with SFEditorLevelInfo.Deserialize and returns every byte after it in
		/// rest, so tests can compare scene data apart from any header change.
		/// </summary>
		static SFEditorLevelInfo Header(string file, out byte[] rest)
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
			{
				SFEditorLevelInfo info = new SFEditorLevelInfo();
				info.Deserialize(reader);
				// Stream length minus position is the number of bytes left after the header; the
				// int cast limits this to files under 2 GB.
				rest = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
				return info;
			}
		}

		[Fact]
		public void LocalLevelsNewPropertiesEditPlayAndDelete()
		{
			SFEditorLobby lobby = Lobby("me", false);
			New("One");
			New("Two");
			Assert.Equal("Two", Text("LevelNameText"));
			SFEditorLevelInfo two = lobby.Levels.Single(l => l.Name == "Two");
			Assert.True(File.Exists(two.GetFullFileName()));
			// Renaming through the properties dialog rewrites the header of the same file and
			// renames the list entry to Level_Zwei.
			Run("click PropsButton", "type LevelNameField Zwei", "click PropertiesOk");
			Assert.Equal("Zwei", Header(two.GetFullFileName(), out _).Name);
			Assert.True(Shown("Level_Zwei"));

			Run("click EditButton", "wait 1");
			SFGooEditor editor = UnityEngine.Object.FindObjectOfType<SFGooEditor>();
			Assert.False(lobby.gameObject.activeSelf);
			Assert.Equal("Zwei", editor.EditorLevelInfo.Name);
			// Play from the lobby keeps the lobby hidden while SFGoo runs, and the end-level exit
			// message brings the lobby back.
			Run("click LobbyButton", "wait 1", "click PlayButton", "wait 1");
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<SFGoo>());
			Assert.True(editor.FromLobby && !lobby.gameObject.activeSelf);
			Run("send GooEditor OnEndLevelExitButtonClicked", "wait 1");
			Assert.True(lobby.gameObject.activeSelf);
			Assert.Null(UnityEngine.Object.FindObjectOfType<SFGoo>());

			// Two levels exist, so there are two deletions: the first is confirmed at once, and
			// the second prompt's text is checked before its Ok. Details hides once nothing is
			// left to select.
			Run("click DeleteButton", "click OkButton", "click DeleteButton");
			Assert.StartsWith("Delete level ", Text("MessageText"));
			Run("click OkButton");
			Assert.Empty(lobby.Levels);
			Assert.False(File.Exists(two.GetFullFileName()));
			Assert.False(Shown("Details"));
		}

		[Fact]
		public void PropertiesRewriteTheHeaderAndKeepTheSceneData()
		{
			SFEditorLobby lobby = Lobby("me", false);
			New("A rather long level name");
			string file = lobby.Levels[0].GetFullFileName();
			// The bytes after the header are saved before editing, so the last assertion can show
			// that only the header changed.
			Header(file, out byte[] data);
			Run("click PropsButton", "type LevelNameField Short", "type LevelDescField Wet", "toggle Music2 on", "toggle AllowEditToggle on", "click PropertiesOk");
			SFEditorLevelInfo header = Header(file, out byte[] after);
			// Toggling Music2 stores Music as 1, and a level made locally reads as owned.
			Assert.Equal(new object[] { "Short", "Wet", 1, true, true }, new object[] { header.Name, header.Description, header.Music, header.AllowEdit, header.IsOwned });
			// The name drops from 24 characters to 5, so the header shrinks, yet the trailing
			// scene bytes must still match byte for byte.
			Assert.Equal(data, after);
		}

		[Fact]
		public void UploadAsksTheUserNameAndIsPendingUntilRemoved()
		{
			SFEditorLobby lobby = Lobby("me");
			New("Mine");
			Run("click UploadButton", "click OkButton");
			Assert.True(Shown("UserNameField"));
			Run("type UserNameField Alice", "click UserNameOk", "click OkButton");
			Assert.Equal("Alice", lobby.UserNameText.text);
			// A fresh player for the same user still shows the upload as pending after the reload.
			Lobby("me");
			Run("click Level_Mine");
			Assert.Equal("Status:Pending Approval", Text("StatusText"));
			Run("click RemoveButton", "click OkButton");
			Assert.Equal("Level upload request removed succesfully", Text("MessageText"));
			Assert.False(Shown("StatusText"));
			// Reopening once more shows that the removal persisted: the selected level has no
			// status line.
			Lobby("me");
			Run("click Level_Mine");
			Assert.False(Shown("StatusText"));
		}

		[Fact]
		public void StatusReadsAcceptedOrRejectedAndOwnLevelsOnlineAreMarkedOwned()
		{
			// Share leaves alice's lobby open, so New and Upload add a second level for her; the
			// reject command passes the reason text after the id.
			Share("Good");
			New("Bad");
			_server.Command("reject " + Upload() + " Too dark");
			Lobby("alice");
			Run("click Level_Good");
			Assert.Equal("Status:Accepted", Text("StatusText"));
			Assert.False(Shown("RemoveButton"));
			Run("click Level_Bad");
			Assert.Equal("Status:Rejected Reason:Too dark", Text("StatusText"));
			SFEditorLobby lobby = UnityEngine.Object.FindObjectOfType<SFEditorLobby>();
			Run("click RemoteLevelsButton");
			// The online list holds only the approved level, and because alice owns it, Download
			// and Rate stay hidden.
			Assert.True(Names(lobby).SequenceEqual(new[] { "Good" }) && lobby.Levels[0].IsOwned);
			Assert.False(Shown("DownloadButton") || Shown("RateButton"));
		}

		[Fact]
		public void OnlineListPagesSortsFiltersDownloadsAndRates()
		{
			Lobby("alice");
			// Eleven levels, L01 to L11; the "00" format keeps the names at the same width.
			for (int i = 1; i <= 11; i++)
			{
				New("L" + i.ToString("00"));
				if (i == 5)
					Run("click EditButton", "wait 1", "click PlayTestButton", "wait 1", "click ThumbnailButton", "click StopButton", "wait 1", "click SaveButton", "click LobbyButton", "wait 1");
				_server.Command("approve " + Upload());
			}
			SFEditorLobby lobby = Lobby("bob");
			Run("click RemoteLevelsButton");
			// Eleven levels give "1/2", with L11 first and L01 alone on page two, so a page holds
			// ten levels, newest first.
			Assert.Equal("1/2", Text("PageText"));
			Assert.Equal(new[] { "L11", "L10" }, Names(lobby).Take(2));
			Run("click NextPageButton");
			Assert.Equal("2/2", Text("PageText"));
			Assert.Equal(new[] { "L01" }, Names(lobby));
			// The filter "l1" matches L10 and L11 despite its lower case; "L01" does not contain
			// it. The name sort lists the two in ascending order.
			Run("click SortButton", "click SortName", "type NameFilterField l1", "click SortingOk");
			Assert.Equal(new[] { "L10", "L11" }, Names(lobby));

			// The sort dialog keeps the name sort, and the filter "L05" leaves one level.
			Run("click SortButton", "type NameFilterField L05", "click SortingOk");
			SFEditorLevelInfo level = lobby.Levels.Single();
			byte[] thumbnail = level.ThumbnailData;
			Assert.NotEmpty(thumbnail);
			Assert.Equal(Color.white, lobby.ThumbnailImage.color);
			Run("click DownloadButton", "click OkButton", "click Level_L05");
			// Downloading keeps the same array instance on the info and writes the same bytes into
			// the header of the downloaded file.
			Assert.Same(thumbnail, level.ThumbnailData);
			Assert.Equal(thumbnail, Header(level.GetFullFileName(), out _).ThumbnailData);
			Assert.True(Shown("PlayButton") && !Shown("DownloadButton"));

			Run("click RateButton", "click Rating4", "click Difficulty2", "click RateOk", "click OkButton", "click SortButton", "click SortingOk");
			// A fill of 0.8, compared to three decimals, equals the rating 4 divided by 5; the
			// difficulty is stored as given.
			Assert.Equal(0.8f, lobby.ScrollRect.content.GetChild(0).Find("RatingImage").GetComponent<Image>().fillAmount, 3);
			Assert.Equal(2f, lobby.Levels[0].Difficulty);
		}

		[Fact]
		public void DownloadedModeListsOtherUsersLevelsAndNameAndExitWork()
		{
			// Alice shares a level with a spinner.
			Share("Shared", "click EditButton", "wait 1", "toggle ObjectToggle on", "click CategoryHazards", "drag 960 422 400 200", "wait 0.8", "click SaveButton", "click LobbyButton", "wait 1");
			SFEditorLobby lobby = Lobby("bob");
			// bob's own level lets the downloaded view show that it leaves out levels bob made.
			New("Own");
			Run("click RemoteLevelsButton", "click Level_Shared", "click DownloadButton", "click OkButton", "click DownloadedLevelsButton");
			Assert.Equal(new[] { "Shared" }, Names(lobby));
			// The scene bytes with the spinner are kept for a size comparison after alice's
			// revision.
			Header(lobby.Levels.Single().GetFullFileName(), out byte[] spinner);
			Assert.True(Shown("RateButton") && !Shown("PropsButton") && !Shown("DownloadButton"));
			// The author deletes the spinner and uploads it again: Download stays for the new revision until it is fetched,
			// and then the shorter file holds just the header and the new data.
			string shared = Lobby("alice").Levels.Single().GetFullFileName();
			// The touch at 400 200 is where the spinner was dragged, so it selects the spinner,
			// and Prop_Delete removes it before saving.
			Run("click Level_Shared", "click EditButton", "wait 1", "touch 400 200", "release", "wait 0.3", "click Prop_Delete", "click SaveButton", "click LobbyButton", "wait 1");
			_server.Command("approve " + Upload());
			lobby = Lobby("bob");
			Run("click RemoteLevelsButton", "click Level_Shared");
			// A newly approved revision brings Download back for bob's earlier copy.
			Assert.True(Shown("DownloadButton"));
			Run("click DownloadButton", "click OkButton");
			Assert.False(Shown("DownloadButton"));
			Header(shared, out byte[] data);
			Header(lobby.Levels.Single().GetFullFileName(), out byte[] got);
			// The fetched scene bytes equal alice's file and are shorter than the spinner version,
			// so the old data was replaced, not kept.
			Assert.Equal(data, got);
			Assert.True(got.Length < spinner.Length);
			Run("click LocalLevelsButton");
			Assert.Equal(new[] { "Own" }, Names(lobby));
			Run("click RemoteLevelsButton", "click ChangeNameButton", "type UserNameField Bobby", "click UserNameOk");
			Assert.Equal("Bobby", Text("UserNameText"));
			Run("click LobbyExitButton", "wait 2");
			// Leaving the lobby loads the main scene with the time scale back at 1.
			Assert.Equal("main", Application.loadedLevelName);
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void WithoutServerDownloadListAndUploadFailToConnect()
		{
			Share("Up");
			Lobby("bob");
			Run("click RemoteLevelsButton", "click Level_Up");
			// The server stops after the online list has loaded, so the Download request is the
			// one that fails.
			_server.Stop();
			Run("click DownloadButton");
			Assert.Equal("Failed to connect to server", Text("MessageText"));
			SFEditorLobby lobby = Lobby("me");
			New("Offline");
			Run("click UploadButton", "click OkButton", "type UserNameField Me", "click UserNameOk");
			Assert.Equal("Failed to connect to server", Text("MessageText"));
			// A player with no URL fails in the same way on the online list and leaves the list
			// empty.
			lobby = Lobby("me", false);
			Run("click RemoteLevelsButton");
			Assert.Equal("Failed to connect to server", Text("MessageText"));
			Assert.Empty(lobby.Levels);
		}
	}
}
