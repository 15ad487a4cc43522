using System;
using System.Collections;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Client of the game's server at ServerUrl (a setting; null means no server). Requests are JSON
/// POSTs to ServerUrl/NAME carrying the game id, key and this player's id; the callback always
/// runs on the next frame, with true only for an HTTP 200 answer.
/// </summary>
public class SFCyvaFenServer : MonoBehaviour
{
	public static string ServerUrl;

	private static SFCyvaFenServer _instance;
	private static readonly HttpClient _http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

	public string GameId;
	public string GameKey;

	public static SFCyvaFenServer GetInstance()
	{
		if (_instance == null)
		{
			GameObject go = new GameObject("SFCyvaFenServer");
			DontDestroyOnLoad(go);
			_instance = go.AddComponent<SFCyvaFenServer>();
		}
		return _instance;
	}

	public void SendRegistrationRequest()
	{
		SendRequest("register", new JSONObject(), null);
	}

	public void SendRequest(string name, JSONObject request, UnityAction<bool, JSONObject, byte[]> callback)
	{
		request.AddField("GameId", GameId);
		request.AddField("GameKey", GameKey);
		request.AddField("UserId", GetUserId());
		Task<(int, string)> post = ServerUrl == null ? null : Post(ServerUrl.TrimEnd('/') + "/" + name, request.ToString());
		StartCoroutine(WaitForAnswer(name, post, callback));
	}

	private IEnumerator WaitForAnswer(string name, Task<(int, string)> post, UnityAction<bool, JSONObject, byte[]> callback)
	{
		// The frame waits for the answer, so runs stay repeatable.
		yield return null;
		if (post != null)
		{
			((IAsyncResult)post).AsyncWaitHandle.WaitOne();
		}

		JSONObject answer = null;
		bool ok = false;
		if (post != null && post.Status == TaskStatus.RanToCompletion)
		{
			try
			{
				answer = new JSONObject(post.Result.Item2);
				ok = post.Result.Item1 == 200;
			}
			catch (Exception)
			{
			}
		}
		if (!ok)
		{
			SFDebug.LogError("Server request " + name + " failed" + (post == null ? ": no server address is set" : ""));
		}
		if (callback != null)
		{
			callback(ok, answer, null);
		}
	}

	private static async Task<(int, string)> Post(string url, string body)
	{
		using (HttpResponseMessage response = await _http.PostAsync(url, new StringContent(body, Encoding.UTF8, "application/json")))
		{
			return ((int)response.StatusCode, await response.Content.ReadAsStringAsync());
		}
	}

	private static string GetUserId()
	{
		string userId = PlayerPrefs.GetString("CyvaFenUserId", string.Empty);
		if (userId.Length == 0)
		{
			userId = Guid.NewGuid().ToString();
			PlayerPrefs.SetString("CyvaFenUserId", userId);
		}
		return userId;
	}
}
