/*
 * Runs the level browser for the goo editor. It lists owned local levels, downloaded levels or
 * server levels, shows the selected level's details, and starts editing, playing, uploading,
 * downloading, rating or deleting it. Levels and the rows under ScrollRect.content share indices,
 * and _selectedLevel points into both, so list changes are followed by CreateLevelList, which
 * rebuilds the rows and reselects the first. Local lists come from the header of each .goo file in
 * persistentDataPath. Remote lists come from the server one page at a time, with each header
 * base64-encoded. Server replies arrive in callbacks that check the selection again before
 * redrawing, and upload status codes are cached in _status for the details panel.
 */
using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;

public class SFEditorLobby : MonoBehaviour
{
	/// <summary>
	/// CreateLevelList keeps this as child 0 of the list content and reuses it as the row for level
	/// 0.
	/// </summary>
	public GameObject LevelInfoTemplate;
	public ScrollRect ScrollRect;
	public SFLevelPropertiesDialog PropertiesDialog;
	public Text LevelNameText;
	public Text LevelDescText;
	public Text AuthorText;
	public SFGooEditor GooEditor;
	public Button DownloadButton;
	public Button UploadButton;
	public Button PropsButton;
	public Button PlayButton;
	public Button EditButton;
	public Button DeleteButton;
	public Button  NewLevelButton;
	public Button RateButton;
	public Toggle LocalLevelsButton;
	public Toggle RemoteLevelsButton;
	public Image ThumbnailImage;
	public GameObject DetailsParent;
	public GameObject UserNamePanel;
	public GameObject PagingControls;
	public Text UserNameText;
	public Text PageText;
	public Image ScrollDownArrow;
	public Image ScrollUpArrow;
	public SFEditorSortingDialog SortingDialog;
	public Button SortButton;
	public Button RemoveButton;
	public Text StatusText;

	/// <summary>
	/// Levels[i] is shown by child i of ScrollRect.content; CreateLevelList keeps the two in step.
	/// </summary>
	public List<SFEditorLevelInfo> Levels = new List<SFEditorLevelInfo>();
	/// <summary>
	/// Page index as last reported by the server, not as requested; the paging buttons step from
	/// it.
	/// </summary>
	private int _currentPage;
	/// <summary>
	/// False while a goolevelsget request is in flight; list requests made during that time are
	/// dropped.
	/// </summary>
	private bool _allowRemoteRequest = true;
	/// <summary>
	/// Index into Levels and into the content rows, or -1 when nothing is selected and the details
	/// panel is hidden.
	/// </summary>
	private int _selectedLevel = -1;
	/// <summary>
	/// Maps a level Id to (status code, reason), filled by goolevelstatus or a successful upload;
	/// SetSelectedLevel reads codes 0, 1 and 2 as pending, accepted and rejected.
	/// </summary>
	private Dictionary<string, SFPair<int, string>>  _status = new Dictionary<string, SFPair<int, string>>();

	// Use this for initialization
	void Start ()
	{
		// Server identity is set before RequestLevelStatus below sends this component's first
		// request.
		SFCyvaFenServer.GetInstance().GameId = "YOUR_GAME_ID";
		SFCyvaFenServer.GetInstance().GameKey = "YOUR_GAME_KEY";
		GooEditor.gameObject.SetActive(false);
		PropertiesDialog.gameObject.SetActive(false);
		UpdateLocalLevelList();
		// The reply only fills _status, so a status that arrives after a level is already selected
		// shows once the details are redrawn.
		RequestLevelStatus();
		// The label falls back to a placeholder when no name is stored yet.
		string userName = PlayerPrefs.GetString("UserName", string.Empty);
		if (string.IsNullOrEmpty(userName))
		{
			userName = "Not set yet...";
		}
		UserNameText.text = userName;
		PagingControls.gameObject.SetActive(false);
		SortButton.gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{
		// Each arrow fades out at its own end of the scroll: 1 is the top and 0 the bottom, so at
		// 1.0 only the down arrow shows.
		ScrollUpArrow.color = new Color(1.0f, 1.0f, 1.0f, ScrollRect.verticalNormalizedPosition >= 1.0f ? 0.0f : 1.0f);
		ScrollDownArrow.color = new Color(1.0f, 1.0f, 1.0f, ScrollRect.verticalNormalizedPosition <= 0.0f ? 0.0f : 1.0f);
	}

	private void CreateLevelList()
	{
		// The selection is cleared before rows are removed, so no index points at a destroyed
		// child. The loop below stops at child 0, the template, which is reused for level 0
		// instead of being destroyed.
		SetSelectedLevel(-1);
		// Detached first: a destroyed child stays in the hierarchy until the end of the frame.
		for (int i = ScrollRect.content.childCount - 1; i > 0; i--)
		{
			Transform child = ScrollRect.content.GetChild(i);
			child.SetParent(null);
			Destroy(child.gameObject);
		}

		// Hidden first so that an empty Levels leaves no row visible; CreateNewLevelInfoElement
		// reactivates it for level 0.
		LevelInfoTemplate.gameObject.SetActive(false);
		for (int i = 0; i < Levels.Count; i++)
		{
			SFEditorLevelInfo levelInfo = Levels[i];
			// Level 0 takes the template itself and later levels get clones appended after it,
			// which keeps row i at child i.
			GameObject newLevelInfo = CreateNewLevelInfoElement(i == 0);
			UpdateLevelInfoListElement(newLevelInfo, levelInfo);
			SFToggleable toggleable = newLevelInfo.GetComponent<SFToggleable>();
			// Index lets OnLevelToggled map the row back to its entry in Levels.
			toggleable.OnToggleAction = OnLevelToggled;
			toggleable.Index = i;

			Toggle toggle = newLevelInfo.GetComponent<Toggle>();
			toggle.isOn = (i == 0);

			Transform downloadedImage = newLevelInfo.transform.FindChild("Downloaded");
			// The Downloaded mark appears only on remote entries that have a local file.
			downloadedImage.gameObject.SetActive(levelInfo.IsRemote && levelInfo.IsDownloaded());

			Image ratingImage = newLevelInfo.transform.FindChild("RatingImage").GetComponent <Image>();
			ratingImage.gameObject.SetActive(levelInfo.IsRemote);
			// Ratings run from 0 to 5, so 3.5 fills 0.7 of the image; difficulty below uses the
			// same scale.
			ratingImage.fillAmount = levelInfo.AverageRating / 5.0f;

			Image diffImage = newLevelInfo.transform.FindChild("DifficultyImage").GetComponent <Image>();
			diffImage.gameObject.SetActive(levelInfo.IsRemote);
			diffImage.fillAmount = levelInfo.Difficulty / 5.0f;
		}
		if (Levels.Count > 0)
		{
			// An explicit selection fills the details panel for the first row.
			SetSelectedLevel(0);
		}
		// A value above 1 scrolls to the top, which also hides the up arrow in Update.
		ScrollRect.verticalNormalizedPosition = 1.01f;
	}

	/// <summary>
	/// Returns the template for the first row and otherwise a clone under the same parent;
	/// worldPositionStays false keeps the template's local layout values.
	/// </summary>
	private GameObject CreateNewLevelInfoElement(bool useTemplate)
	{
		GameObject newLevelInfo = null;
		if (useTemplate)
		{
			newLevelInfo = LevelInfoTemplate;
		}
		else
		{
			newLevelInfo = Instantiate(LevelInfoTemplate);
			newLevelInfo.transform.SetParent(LevelInfoTemplate.transform.parent, false);
		}
		newLevelInfo.gameObject.SetActive(true);
		return newLevelInfo;
	}

	private void UpdateLevelInfoListElement(GameObject element, SFEditorLevelInfo levelInfo)
	{
		// Only the name label is refreshed here; rating, difficulty and download marks are set in
		// CreateLevelList.
		Transform levelName = element.transform.FindChild("Name");
		levelName.GetComponent<Text>().text = levelInfo.Name;
	}

	private void OnLevelToggled(SFToggleable toggleable, bool val)
	{
		// Off-events are ignored, so the selection changes only when a row turns on.
		if (!val)
		{
			return;
		}
		SetSelectedLevel(toggleable.Index);
	}

	/// <summary>
	/// Shows or hides the details panel and redraws it for the given index. Other handlers call it
	/// again after a change to refresh the buttons and the status line.
	/// </summary>
	private void SetSelectedLevel(int levelIndex)
	{
		DetailsParent.gameObject.SetActive(levelIndex != -1);
		_selectedLevel = levelIndex;
		if (levelIndex != -1)
		{
			Transform levelButton = ScrollRect.content.GetChild(_selectedLevel);
			SFEditorLevelInfo levelInfo = Levels[_selectedLevel];

			LevelNameText.text = levelInfo.Name;
			LevelDescText.text = levelInfo.Description;
			AuthorText.text = "by " + levelInfo.AuthorName;

			// A remote level counts as fully downloaded only when its local copy is also up to
			// date; this decides only the Download button.
			bool levelDownloaded = levelInfo.IsDownloaded() && levelInfo.IsUpToDate();

			// Local levels get properties, edit, delete and upload. Remote levels get edit only
			// with AllowEdit, play once downloaded, and rating only when not owned and downloaded.
			PropsButton.gameObject.SetActive(!levelInfo.IsRemote);
			EditButton.gameObject.SetActive(!levelInfo.IsRemote || levelInfo.AllowEdit);
			PlayButton.gameObject.SetActive(!levelInfo.IsRemote || levelInfo.IsDownloaded());
			DeleteButton.gameObject.SetActive(!levelInfo.IsRemote);
			DownloadButton.gameObject.SetActive(levelInfo.IsRemote && !levelDownloaded);
			UploadButton.gameObject.SetActive(!levelInfo.IsRemote);
			RateButton.gameObject.SetActive(levelInfo.IsRemote && !levelInfo.IsOwned && levelInfo.IsDownloaded());

			// Remove is shown only for a pending upload, so it is reset before the status lookup.
			RemoveButton.gameObject.SetActive(false);
			SFPair<int, string> status = null;
			if (_status.TryGetValue(levelInfo.Id, out status))
			{
				StatusText.gameObject.SetActive(true);
				// Code 0 is the only case that offers Remove; code 2 appends the server's reason
				// to the text.
				if (status.First == 0)
				{
					StatusText.text = "Status:Pending Approval";
					RemoveButton.gameObject.SetActive(true);
				}
				else if (status.First == 1)
				{
					StatusText.text = "Status:Accepted";
				}
				else if (status.First == 2)
				{
					StatusText.text = "Status:Rejected Reason:" + status.Second;
				}
			}
			else
			{
				StatusText.gameObject.SetActive(false);
			}

			//Level thumbnail
			ThumbnailImage.color = Color.black;
			// Thumbnail bytes already in memory are drawn at once; a remote level without them is
			// fetched by Id.
			if (levelInfo.ThumbnailData.Length > 0)
			{
				UpdateThumbnail(levelInfo); 
			}
			else if (levelInfo.IsRemote)
			{
				//get and update from server
				JSONObject request = new JSONObject();
				request.AddField("Id", levelInfo.Id);
				SFCyvaFenServer.GetInstance().SendRequest("goolevelthumbnail", request, (bool v, JSONObject resultObject, byte[] res) =>
					{
						string thumbData = string.Empty;
						if (resultObject != null)
						{
							// The decoded bytes stay on levelInfo, so the next selection draws
							// without another request.
							resultObject.GetField(ref thumbData, "ThumbnailData");
							levelInfo.ThumbnailData = Convert.FromBase64String(thumbData);
							// Drawn only while this level is still the selected one.
							if (_selectedLevel != -1 && Levels[_selectedLevel] == levelInfo)
							{
								UpdateThumbnail(levelInfo);
							}
							// Also writes the thumbnail into the local file's header;
							// UpdateLevelHeader returns quietly when no local file can be opened.
							UpdateLevelHeader(levelInfo);
						}
					});
			}
		}
	}

	/// <summary>
	/// LoadImage resizes the texture to the decoded image, so the sprite rect uses the size after
	/// loading. The pivot is the bottom-left corner.
	/// </summary>
	private void UpdateThumbnail(SFEditorLevelInfo levelInfo)
	{
		ThumbnailImage.color = Color.white;
		ThumbnailImage.gameObject.SetActive(true);
		Texture2D texture = new Texture2D(levelInfo.ThumbnailWidth, levelInfo.ThumbnailHeight, TextureFormat.ARGB32, false);
		texture.LoadImage(levelInfo.ThumbnailData);
		ThumbnailImage.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.0f, 0.0f));
	}
	
	public void OnNewButtonClicked()
	{
		SFEditorLevelInfo newLevelInfo = new SFEditorLevelInfo();
		// A new GUID keeps this level's Id, which is used as the key in _status and in list
		// lookups, distinct from existing levels.
		newLevelInfo.Id = System.Guid.NewGuid().ToString();
		PropertiesDialog.gameObject.SetActive(true);
		PropertiesDialog.SetLevelInfo(newLevelInfo);
		// The dialog calls OnNewFinished when it closes.
		PropertiesDialog.OnFinished = OnNewFinished;
	}

	private void OnNewFinished(bool ok)
	{
		if (!ok)
		{
			return;
		}
		// The editor is reset first, then given the dialog's info, then saved, all before the
		// rescan below, which finds levels by reading their files.
		GooEditor.OnNew();
		GooEditor.EditorLevelInfo = PropertiesDialog.LevelInfo;
		GooEditor.OnSave();
		string levelId = GooEditor.EditorLevelInfo.Id;

		UpdateLocalLevelList();
		if(Levels.Count == 0)
		{
			return;
		}
		// Falls back to the first row if the new Id is not found in the rescanned list.
		int newLevelIndex = 0;
		for (int i = 0; i < Levels.Count; i++)
		{
			if(Levels[i].Id == levelId)
			{
				newLevelIndex = i;
				break;
			}
		}
		// The child index equals the list index; turning the row's toggle on selects it.
		ScrollRect.content.transform.GetChild(newLevelIndex).GetComponent<Toggle>().isOn = true;
	}
	
	public void OnEditButtonClicked()
	{
		if (_selectedLevel == -1)
		{
			return;
		}

		// The selection is read inside the fade callback, once the fade is done, at the point
		// where the lobby deactivates and the editor takes over.
		SFScreenFader.GetInstance().FadeOut(0.4f, delegate { 
			GooEditor.gameObject.SetActive(true);
			gameObject.SetActive(false);
			GooEditor.EditorLevelInfo = Levels[_selectedLevel];
			// OnLoad runs on a 0.01 second timer after the editor is activated, then the screen
			// fades back in.
			SFTimerManager.GetInstance().AddTimer(0.01f, delegate {
				GooEditor.OnLoad();
				SFScreenFader.GetInstance().FadeIn(0.5f, null);
			});
		});
	}
	
	public void OnEditPropertiesButtonClicked()
	{
		if (_selectedLevel == -1)
		{
			return;
		}

		// The callback is set before the dialog opens; OnEditPropertiesFinished reads the edited
		// info back from the dialog.
		PropertiesDialog.OnFinished = OnEditPropertiesFinished;
		PropertiesDialog.SetLevelInfo(Levels[_selectedLevel]);
		PropertiesDialog.gameObject.SetActive(true);
	}

	private void OnEditPropertiesFinished(bool ok)
	{
		if (!ok)
		{
			return;
		}
		SFEditorLevelInfo levelInfo = Levels[_selectedLevel];
		// The header is written to the file before the row label and the details are refreshed.
		UpdateLevelHeader(levelInfo);
		UpdateLevelInfoListElement(ScrollRect.content.GetChild(_selectedLevel).gameObject, PropertiesDialog.LevelInfo);
		SetSelectedLevel(_selectedLevel);
	}

	/// <summary>
	/// Rewrites the header at the start of the level's file in place and keeps the level data after
	/// it. A file that can't be opened is skipped without an error.
	/// </summary>
	private void UpdateLevelHeader(SFEditorLevelInfo levelInfo)
	{
		FileStream file;
		try
		{
			file = File.Open(levelInfo.GetFullFileName(), FileMode.Open);
		}
		catch (Exception)
		{
			return;
		}
		try
		{
			BinaryReader reader = new BinaryReader(file);
			SFEditorLevelInfo fileHeader = new SFEditorLevelInfo();
			// The old header is read to learn the file's format version, its stored revision and
			// where the data starts.
			int version = fileHeader.Deserialize(reader);
			int remainingLength = (int)(file.Length - file.Position);
			byte[] remainingDataBuf = reader.ReadBytes(remainingLength);
			// Rewinds, writes the new header in the old version, then the data. Example: a
			// 1000-byte file with a 120-byte header and a 100-byte new header gets 980 bytes
			// written, and the 20 old tail bytes are cut.
			file.Seek(0, SeekOrigin.Begin);
			BinaryWriter writer = new BinaryWriter(file);
			// The file keeps its revision too: a local copy's revision moves only with its data.
			int revision = levelInfo.Revision;
			levelInfo.Revision = fileHeader.Revision;
			levelInfo.Serialize(writer, version);
			levelInfo.Revision = revision;
			writer.Write(remainingDataBuf);
			// A shorter header leaves the file shorter too.
			file.SetLength(file.Position);
		}
		finally
		{
			file.Close();
		}
	}
	
	public void OnDeleteButtonClicked()
	{
		if (_selectedLevel == -1)
		{
			return;
		}
		// Deletion runs only after the user confirms, and the index is read again inside the
		// callback.
		SFEditorMessageBox messageBox = FindObjectOfType<SFEditorMessageBox>();
		messageBox.ShowMessage("Delete level " + Levels[_selectedLevel].Name + "?", (bool yes) => {
			if (!yes)
			{
				return;
			}
			string file = Levels[_selectedLevel].GetFullFileName();
			File.Delete(file);
			// Removing an entry shifts the later indices, so the rows are rebuilt and the first
			// level is reselected.
			Levels.RemoveAt(_selectedLevel);
			CreateLevelList();
		}, true);
	}
	 
	public void OnPlayButtonClicked()
	{
		// The editor gets the level before the fade. After the timer it loads the level, the lobby
		// deactivates and play starts.
		GooEditor.EditorLevelInfo = Levels[_selectedLevel];
		SFScreenFader.GetInstance().FadeOut(0.4f, delegate { 
			GooEditor.gameObject.SetActive(true);
			SFTimerManager.GetInstance().AddTimer(0.01f, delegate {
				GooEditor.OnLoad();
				gameObject.SetActive(false);
				GooEditor.PlayGame(true, false);
			});
		});
	}

	/// <summary>
	/// Replaces the whole status map from the server's results rows; a failed request leaves the
	/// previous map in place.
	/// </summary>
	private void RequestLevelStatus()
	{
		JSONObject request = new JSONObject();
		SFCyvaFenServer.GetInstance().SendRequest("goolevelstatus" , request, delegate(bool res, JSONObject obj, byte[] raw){
			if(!res)
			{
				return;
			}
			_status.Clear();
			// Each row gives an Id, a Status code and a rejection Reason.
			JSONObject rows = obj.GetField("results");
			for (int i = 0; i < rows.Count; i++)
			{
				string id = string.Empty;
				rows[i].GetField(ref id, "Id");
				int status = 0;
				rows[i].GetField(ref status, "Status");
				string reason = string.Empty;
				rows[i].GetField(ref reason, "Reason");
				_status[id] = new SFPair<int, string>(status, reason);
			}
		});
	}

	public void OnUploadButtonClicked()
	{
		SFEditorMessageBox messageBox = FindObjectOfType<SFEditorMessageBox>();
		// Upload needs a user name. With none stored, the name dialog opens first, and the upload
		// follows only if the dialog reports success.
		messageBox.ShowMessage("Are you sure you want to upload level to the server?", (bool res) => {
			if(!res)
			{
				return;
			}
			string userName = PlayerPrefs.GetString("UserName", string.Empty);
			if (string.IsNullOrEmpty(userName))
			{
				SFEditorUserNameDialog nameDialog = FindObjectOfType<SFEditorUserNameDialog>();
				nameDialog.OnNameChangedAction = delegate(bool result) {
					if(result)
					{
						UserNameText.text = nameDialog.UserNameField.text;
						UploadSelectedLevel();
					}
				};
				nameDialog.Show();
			}
			else
			{
				UploadSelectedLevel();
			}
		}, true);
	}

	/// <summary>
	/// Sends the selected level as three base64 fields: the header re-encoded without its
	/// thumbnail, the level data after the header, and the thumbnail on its own.
	/// </summary>
	private void UploadSelectedLevel()
	{
		if (_selectedLevel == -1)
		{
			return;
		}
		SFEditorLevelInfo levelInfo = Levels[_selectedLevel];
		JSONObject levelObject = new JSONObject();
		levelObject.AddField("Id", levelInfo.Id);
		levelObject.AddField("LevelName", levelInfo.Name);
		levelObject.AddField("Author", levelInfo.AuthorName);
		// Closed on a failed read too.
		using FileStream file = new FileStream(levelInfo.GetFullFileName(), FileMode.Open);
		//read header
		SFEditorLevelInfo fileHeader = new SFEditorLevelInfo();
		BinaryReader headerReader = new BinaryReader(file);
		fileHeader.Deserialize(headerReader);
		byte[] thumbnailData = fileHeader.ThumbnailData;
		// The thumbnail is emptied so it is not sent inside the header as well; it travels
		// separately in ThumbnailData.
		fileHeader.ThumbnailData = new byte[0];
		MemoryStream stream = new MemoryStream();
		BinaryWriter writer = new BinaryWriter(stream);
		// Re-serialized into memory with version -1; the file itself is not changed.
		fileHeader.Serialize(writer, -1);
		// The read position after the header marks where the level data starts: a header ending at
		// 240 in a 1000-byte file leaves 760 data bytes.
		int headerEndOffset = (int)file.Position;
		int remainingLength = (int)file.Length - headerEndOffset;
		file.Seek(headerEndOffset, SeekOrigin.Begin);
		byte[] remainingDataBuf = new byte[remainingLength];
		file.Read(remainingDataBuf, 0, remainingLength);
		file.Close();

		levelObject.AddField("LevelHeader", Convert.ToBase64String(stream.ToArray()));
		levelObject.AddField("LevelData", Convert.ToBase64String(remainingDataBuf));
		levelObject.AddField("ThumbnailData", Convert.ToBase64String(thumbnailData));
		SFCyvaFenServer.GetInstance().SendRequest("goolevelupload", levelObject, delegate(bool v, JSONObject obj, byte[] res) {
			SFEditorMessageBox mb = FindObjectOfType<SFEditorMessageBox>();
			// There are three outcomes: no connection, a server-side failure with its reason, or
			// success.
			if (!v)
			{
				mb.ShowMessage("Failed to connect to server");
				return;
			}
			bool success = false;
			obj.GetField(ref success, "success");
			if (!success)
			{
				string reason = string.Empty;
				obj.GetField(ref reason, "reason"); 
				mb.ShowMessage("Failed to upload level to server." + reason);
				return;
			}
			string message = string.Empty;
			obj.GetField(ref message, "message"); 
			mb.ShowMessage("Level Upload Successful." + message);
			// Marked pending locally, so the details show the pending status and the Remove button
			// without waiting for goolevelstatus.
			_status[levelInfo.Id] = (new SFPair<int, string>(0, string.Empty));
			SetSelectedLevel(_selectedLevel);
		});
	}
	
	/// <summary>
	/// Tab handlers act only when their toggle turns on; this one lists owned local levels and
	/// allows creating new ones.
	/// </summary>
	public void OnLocalButtonChanged(bool val)
	{
		if(!val)
		{
			return;
		}
		NewLevelButton.gameObject.SetActive(true);
		UserNamePanel.SetActive(false);
		PagingControls.SetActive(false);
		SortButton.gameObject.SetActive(false);
		UpdateLocalLevelList();
	}

	public void OnDownloadedButtonChanged(bool val)
	{
		if (!val)
		{
			return;
		}
		NewLevelButton.gameObject.SetActive(false);
		UserNamePanel.SetActive(false);
		PagingControls.SetActive(false);
		SortButton.gameObject.SetActive(false);
		// Lists local files of levels the user does not own and flags them remote, so the details
		// offer play and rating instead of the local-only actions.
		UpdateLocalLevelList(true);
	}

	/// <summary>
	/// Rebuilds Levels from the headers of .goo files in persistentDataPath, then redraws the list.
	/// </summary>
	private void UpdateLocalLevelList(bool downloadedOnly = false)
	{
		Levels.Clear();
		DirectoryInfo dirInfo = new DirectoryInfo(Application.persistentDataPath);
		FileInfo[] fileList = dirInfo.GetFiles();
		foreach (FileInfo fileInfo in fileList)
		{
			//thats play.goo in persistent data
			if (fileInfo.Name.ToLower() == "play.goo")
			{
				continue;
			}

			// Only .goo files are read as level files here.
			if (fileInfo.Extension.ToLower() != ".goo")
			{
				continue;
			}
			//read just header to create list
			SFEditorLevelInfo levelInfo = null;
			try
			{
				// Closed on a failed read too.
				using FileStream file = fileInfo.Open(FileMode.Open);
				BinaryReader reader = new BinaryReader(file);
				levelInfo = new SFEditorLevelInfo();
				levelInfo.Deserialize(reader);
				file.Close();
			}
			catch (Exception)
			{
				// Files whose header can't be read are left out of the list.
				continue;
			}
			if (downloadedOnly)
			{
				// Owned levels go only to the local tab, and all others only to the downloaded
				// tab.
				if(levelInfo.IsOwned)
				{
					continue;
				}
				levelInfo.IsRemote = true;
			}
			else if(!levelInfo.IsOwned)
			{
				continue;
			}
			Levels.Add(levelInfo);
		}

		CreateLevelList();
	}

	public void OnRemoteButtonChanged(bool val)
	{
		if(!val)
		{
			return;
		}
		NewLevelButton.gameObject.SetActive(false);
		UserNamePanel.SetActive(true);
		PagingControls.SetActive(true);
		SortButton.gameObject.SetActive(true);
		// Starts at page 0 with the current sorting and filters.
		UpdateRemoteLevelList();
	}

	private void UpdateRemoteLevelList(int pageIndex = 0)
	{
		// Only one request runs at a time: a page or sort change made while one is pending is
		// dropped, not queued.
		if (!_allowRemoteRequest)
		{
			return;
		}
		JSONObject request = new JSONObject();
		request.AddField("pageIndex", pageIndex);
		request.AddField("sorting", SortingDialog.Sorting);
		request.AddField("levelNameFilter", SortingDialog.LevelNameFilter);
		request.AddField("authorFilter", SortingDialog.AuthorFilter);
		_allowRemoteRequest = false;
		SFCyvaFenServer.GetInstance().SendRequest("goolevelsget", request, delegate(bool v, JSONObject obj, byte[] res) {
			try
			{
				// The flag is reset first, so later requests still work if the parsing below
				// throws.
				_allowRemoteRequest = true;
				// The reply is dropped if the user left the remote tab while waiting, so it can't
				// overwrite another list.
				if(!RemoteLevelsButton.isOn)
				{
					return;
				}
				SetSelectedLevel(-1);
				Levels.Clear();
				if(v)
				{
					JSONObject levels = obj.GetField("gooLevels");
					int totalPages = 0;
					obj.GetField(ref totalPages, "totalPages");
					obj.GetField(ref _currentPage, "pageIndex");
					// Server pages count from 0 and the label from 1: pageIndex 0 of 3 shows
					// "1/3".
					PageText.text = (_currentPage + 1) + "/" + totalPages;
					for (int i = 0; i < levels.Count; i++)
					{
						JSONObject levelObject = levels[i];
						bool owned = false;
						levelObject.GetField(ref owned, "Owned");
						double averageRating = 0;
						levelObject.GetField(ref averageRating, "AverageRating");
						double averageDiff = 0;
						levelObject.GetField(ref averageDiff, "AverageDifficulty");
						string authorName = string.Empty;
						levelObject.GetField(ref authorName, "Author");
						//for the new list just read level header
						string levelHeader = null;
						levelObject.GetField(ref levelHeader, "LevelHeader");
						byte[] headerData = Convert.FromBase64String(levelHeader);
						SFEditorLevelInfo levelInfo = new SFEditorLevelInfo();
						// The header fills the level's own fields; the server fields set below
						// override ownership, ratings and author.
						levelInfo.Deserialize(new BinaryReader(new MemoryStream(headerData)));
						levelInfo.IsRemote = true;
						levelInfo.IsOwned = owned;
						levelInfo.AverageRating = (float)averageRating;
						levelInfo.Difficulty = (float)averageDiff;
						levelInfo.AuthorName = authorName;
						Levels.Add(levelInfo);
					}
				}
				else
				{
					SFEditorMessageBox messageBox = FindObjectOfType<SFEditorMessageBox>();
					messageBox.ShowMessage("Failed to connect to server");
				}
				CreateLevelList();
			}
			catch (Exception){
				// A malformed reply still rebuilds the list, holding the levels parsed before the
				// exception.
				CreateLevelList();
			}
		});
	}
	
	public void OnDownloadButtonClicked()
	{
		if (_selectedLevel == -1)
		{
			return;
		}
		// The level is captured now, so the reply writes the right file even if the selection
		// changes in the meantime.
		SFEditorLevelInfo levelInfo = Levels[_selectedLevel];
		JSONObject request = new JSONObject();
		request.AddField("Id", Levels[_selectedLevel].Id);
		SFCyvaFenServer.GetInstance().SendRequest("gooLeveldownload", request, delegate(bool v, JSONObject resultObject, byte[] res) {
			if (!v)
			{
				FindObjectOfType<SFEditorMessageBox>().ShowMessage("Failed to connect to server");
				return;
			}
			string levelData = string.Empty;
			resultObject.GetField(ref levelData, "LevelData");
			byte[] buf = Convert.FromBase64String(levelData);
			// File.Create overwrites any older copy; the file is written as the header in version
			// -1 followed by the data.
			FileStream file = File.Create(levelInfo.GetFullFileName());
			BinaryWriter writer = new BinaryWriter(file);
			levelInfo.Serialize(writer, -1);
			writer.Write(buf);
			file.Close();
			// Details are redrawn only if this level is still selected, which hides Download and
			// shows Play; the row's Downloaded mark updates on the next list rebuild.
			if (_selectedLevel != -1 && Levels[_selectedLevel] == levelInfo)
			{
				SetSelectedLevel(_selectedLevel);
			}
			SFEditorMessageBox messageBox = FindObjectOfType<SFEditorMessageBox>();
			messageBox.ShowMessage("Level Downloaded");
		});
	}

	public void OnRateButtonClicked()
	{
		SFRateDialog rateDialog = FindObjectOfType<SFRateDialog>();
		rateDialog.Show(Levels[_selectedLevel]);
	}

	/// <summary>
	/// Redraws the details and buttons for the current selection from the current level data.
	/// </summary>
	public void RefreshSelectedLevel()
	{
		SetSelectedLevel(_selectedLevel);
	}

	public void OnExitButtonClicked()
	{
		// The time scale is restored to 1 before the main scene loads, so a changed scale does not
		// carry over.
		SFGooGlobals.GooEditor = false;
		Time.timeScale = 1.0f;
		Application.LoadLevel("main");
	}
	
	public void OnChangeNameButtonClicked()
	{
		SFEditorUserNameDialog nameDialog = FindObjectOfType<SFEditorUserNameDialog>();
		nameDialog.OnNameChangedAction = delegate(bool ok) {
			if(ok)
			{
				UserNameText.text = nameDialog.UserNameField.text;
			}
		};
		nameDialog.Show();
	}

	public void OnNextPageButtonClicked()
	{
		// Steps from the page index of the last reply; the page actually shown comes from the
		// pageIndex in the next reply.
		UpdateRemoteLevelList(_currentPage + 1);
	}

	public void OnPrevPageButtonClicked()
	{
		UpdateRemoteLevelList(_currentPage - 1);
	}

	public void OnSortButtonClicked()
	{
		// On confirm, the list reloads from page 0 with the new sorting and filters.
		SortingDialog.OnFinishedAction = delegate(bool res) {
			if(!res)
			{
				return;
			}
			UpdateRemoteLevelList();
		};
		SortingDialog.Show();
	}

	public void OnRemoveButtonClicked()
	{
		SFEditorMessageBox msgBox = FindObjectOfType<SFEditorMessageBox>();
		msgBox.ShowMessage("Are you sure you want to remove your request to upload this level?", delegate(bool res) {
			if (!res)
			{
				return;
			}
			JSONObject request = new JSONObject();
			// The Id is read when the user confirms and kept for the reply.
			string levelId = Levels[_selectedLevel].Id;
			request.AddField("Id", levelId);
			SFCyvaFenServer.GetInstance().SendRequest("goolevelremove", request, delegate(bool connected, JSONObject data, byte[] raw) {
				if(!connected)
				{
					msgBox.ShowMessage("Failed to connect to server. Please try again later.");
				}
				else
				{
					msgBox.ShowMessage("Level upload request removed succesfully");
					// The status entry is dropped, so the redrawn details hide the status line and
					// the Remove button.
					_status.Remove(levelId);
					SetSelectedLevel(_selectedLevel);
				}
			});
		}, true);
	}
}
