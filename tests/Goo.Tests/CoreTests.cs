/*
 * Drives a Player built over the test directory `_dir` with text commands (click, wait, key, drag,
 * touch, release), then checks game state: start-screen routing, the loading screen, the options
 * menu and list, server requests, timers and event listeners. Each test makes a fresh Player. One
 * test makes a second Player on the same `_dir` to see what the first one stored. Parallel runs
 * are disabled for the assembly because every test reads static engine state such as
 * `Application.loadedLevelName`, `PlayerPrefs` and `Time.timeScale`.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using GooPlayer;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

namespace Goo.Tests
{
	// The start screen, loader, services and registration, and the options list.
	public class CoreTests : GameTest
	{
		[Fact]
		public void FirstPlayGoesToTheIntroThenPlayShowsTheMapWithTheme1()
		{
			Player p = new Player(_dir);
			p.Execute("click PlayButton");
			Assert.Equal("True", Soomla.KeyValueStorage.GetValue("secondPlay"));
			Assert.NotNull(Soomla.Levelup.SoomlaLevelUp.InitialWorld);
			Assert.Equal("intro", Application.loadedLevelName);

			// This second Player shares `_dir` with the first, whose click stored secondPlay, and
			// this time the same click leads to the map instead of the intro.
			p = new Player(_dir);
			p.Execute("click PlayButton");
			p.Execute("wait 0.5");
			Assert.Null(GameObject.Find("StartScreen"));
			Assert.NotNull(Find<SFMapScreen>());
			AudioSource music = SFMusicThemeManager.Instance.GetComponent<AudioSource>();
			Assert.True(music.isPlaying);
			Assert.Equal("MapTheme", music.clip.name);
		}

		[Fact]
		public void EditorShowsTheLoadingScreenWithATipLoadsTheEditorAndHidesOnce()
		{
			Player p = new Player(_dir);
			p.Execute("click EditorButton");
			int completed = 0, hidden = 0;
			// The action is added after the click and still counts exactly one completion, so the
			// load finishes on a later frame, not inside the click.
			SFGooLevelLoader.GetInstance().AddLoadCompletedAction(() => completed++);
			p.Execute("wait 0.3");
			// At 0.3 s the loader still shows a tip while the scene is "main". The editor scene
			// arrives only after the next 0.5 s.
			Assert.Contains(GameObject.Find("TipText").GetComponent<Text>().text, Find<SFTipsManager>().Tips);
			Assert.Equal("main", Application.loadedLevelName);

			p.Execute("wait 0.5");
			Assert.Equal("editor", Application.loadedLevelName);
			// Added after the editor has loaded, this listener still sees exactly one
			// loader-disabled event within the following 2 s.
			SFEventDelegator.AddListener(SFEvents.SF_LOADER_DISABLED, () => hidden++);
			p.Execute("wait 2");
			Assert.Null(GameObject.Find("GooLevelLoader"));
			Assert.Equal(1, completed);
			Assert.Equal(1, hidden);
			Assert.NotEqual(0f, SFGooGlobals.LevelStartTime);
		}

		[Fact]
		public void OptionsShowsTheMenuAndExitOrEscapeEndsThePlayer()
		{
			Player p = new Player(_dir);
			Assert.Null(GameObject.Find("OptionsMenu"));
			p.Execute("click OptionsButton");
			Assert.NotNull(GameObject.Find("OptionsMenu"));
			p.Execute("click ExitButton");
			Assert.True(p.Ended);

			p = new Player(_dir);
			p.Execute("key Escape");
			Assert.True(p.Ended);
		}

		[Fact]
		public void RegistrationReachesTheServer()
		{
			// The server answers one request on a background task and closes the response with no
			// body. The Player gets the base address without its trailing slash, so the path
			// arrives as "/register".
			string url = "http://127.0.0.1:" + FreePort() + "/";
			using (HttpListener server = new HttpListener())
			{
				server.Prefixes.Add(url);
				server.Start();
				Task<string> request = Task.Run(() =>
				{
					HttpListenerContext context = server.GetContext();
					string body = context.Request.Url.AbsolutePath + " " + new StreamReader(context.Request.InputStream).ReadToEnd();
					context.Response.Close();
					return body;
				});
				new Player(_dir, url.TrimEnd('/'));
				Assert.True(request.Wait(10000));
				Assert.StartsWith("/register ", request.Result);
				Assert.Contains("\"GameId\":\"YOUR_GAME_ID\"", request.Result);
				// The registered UserId must equal the value the Player stored in PlayerPrefs
				// under "CyvaFenUserId".
				Assert.Contains("\"UserId\":\"" + PlayerPrefs.GetString("CyvaFenUserId") + "\"", request.Result);
			}
		}

		[Fact]
		public void WithoutAServerARequestFailsOnALaterFrame()
		{
			Player p = new Player(_dir);
			bool? answered = null;
			SFCyvaFenServer.GetInstance().SendRequest("goolevelstatus", new JSONObject(), (ok, answer, raw) => answered = ok);
			// With no server address the failure is not reported inside SendRequest but on a later
			// frame, as the 0.1 s wait shows.
			Assert.Null(answered);
			p.Execute("wait 0.1");
			Assert.False(answered);
		}

		[Fact]
		public void OptionsListScrollsWithinItsRangeAndExpandsOneItemAtATime()
		{
			Player p = new Player(_dir);
			p.Execute("click OptionsButton");
			SFList list = Find<SFList>();
			RectTransform first = list.Items[0];
			float top = first.anchoredPosition.y;
			// The drag moves the pointer up by 300 pixels but the first item rises only 60, the
			// end of the list's range. The reverse drag then stops exactly at the starting top.
			p.Execute("drag 640 300 640 600");
			Assert.Equal(top + 60, first.anchoredPosition.y, 3);
			p.Execute("drag 640 400 640 100");
			Assert.Equal(top, first.anchoredPosition.y, 3);

			Animator music = list.Items[0].GetComponent<Animator>(), sound = list.Items[1].GetComponent<Animator>();
			// The touch at y 360 hits the second item and the one at 420 hits the first. Expanding
			// the first item collapses the second.
			p.Execute("touch 640 360");
			p.Execute("release");
			Assert.True(sound.GetBool("IsExpanded"));
			p.Execute("touch 640 420");
			p.Execute("release");
			Assert.True(music.GetBool("IsExpanded"));
			Assert.False(sound.GetBool("IsExpanded"));
		}

		[Fact]
		public void TimersRunInRealTimeAtTimeScaleZeroAndAnimatorsEndOnTheirTarget()
		{
			new Player(_dir);
			Time.timeScale = 0;
			bool realtime = false, gameTime = false, finishedAtTarget = false;
			float last = -1;
			SFTimerManager timers = SFTimerManager.GetInstance();
			// At time scale 0, a timer added without the third argument runs in real time, while
			// the one given false waits for game time. The animator goes from 1 to 0 over 0.3 s,
			// and onFinished checks that its last value is exactly 0.
			timers.AddTimer(0.5f, () => realtime = true);
			timers.AddTimer(0.1f, () => gameTime = true, false);
			timers.AddAnimator(1, 0, 0.3f, v => last = v, onFinished: () => finishedAtTarget = last == 0f);
			EngineHost.Run(1);
			Assert.True(realtime);
			Assert.False(gameTime);
			Assert.True(finishedAtTarget);

			Time.timeScale = 1;
			// With time scale back at 1, 0.2 s of game time passes the 0.1 s timer.
			EngineHost.Run(0.2f);
			Assert.True(gameTime);
		}

		[Fact]
		public void ListenersAreTypedAndOnlyPermanentOnesOutliveALevelLoad()
		{
			new Player(_dir);
			float health = 0;
			int calls = 0;
			UnityAction<float> onHealth = v => health = v;
			UnityAction onCall = () => calls++;
			SFEventDelegator.AddListener(SFEventType.BossHealthUpdated, onHealth);
			// The BossHealthUpdated listener receives 3 from a BossHealthReduce broadcast. The int
			// broadcast of 4 leaves health at 3, so the argument must be a float to reach a
			// UnityAction<float>.
			SFEventDelegator.Broadcast(SFEventType.BossHealthReduce, 3f);
			SFEventDelegator.Broadcast(SFEventType.BossHealthReduce, 4);
			Assert.Equal(3f, health);

			SFEventDelegator.AddListener(SFEventType.BossHealthRemove, onCall);
			SFEventDelegator.RemoveListener(SFEventType.BossHealthRemove, onCall);
			SFEventDelegator.Broadcast(SFEventType.BossHealthRemove);
			Assert.Equal(0, calls);

			SFEventDelegator.MarkAsPermanent(SFEventType.BossHealthUpdated);
			SFEventDelegator.AddListener(SFCallback.Types.ON_CRYSTAL_POINTER_DOWN, onCall);
			// After a level load and one step, the unmarked pointer-down listener is gone, but the
			// one on the type marked permanent still receives 5.
			Application.LoadLevel(0);
			EngineHost.Step();
			SFEventDelegator.Broadcast(SFCallback.Types.ON_CRYSTAL_POINTER_DOWN);
			SFEventDelegator.Broadcast(SFEventType.BossHealthReduce, 5f);
			Assert.Equal(0, calls);
			Assert.Equal(5f, health);
		}
	}
}
