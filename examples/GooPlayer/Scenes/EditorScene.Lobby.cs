/*
 * Builds the lobby's object tree under its own canvas. Each button, toggle and field is wired to
 * an SFEditorLobby or dialog handler, and references are stored in their fields. Rows of the level
 * list are copies of an inactive template, and LevelRows places and renames them every frame so
 * scripted commands can reach them by name. The helpers here make the lobby's backdrop dialogs,
 * Ok/Cancel pairs, toggle groups, input fields and fill images.
 */
using UnityEngine;
using UnityEngine.UI;
using static GooPlayer.Scenes;

namespace GooPlayer
{
	// The editor scene's lobby: the level list, the selected level's details and buttons, the
	// three list modes, paging, the user name panel and the lobby's four dialogs.
	public static partial class EditorScene
	{
		static partial void BuildLobby(SFGooEditor editor, ref SFEditorLobby lobby)
		{
			Transform root = Canvas("EditorLobby", null);
			// Assigning through the ref parameter fills the caller's lobby field as soon as the
			// component exists.
			SFEditorLobby lb = lobby = root.gameObject.AddComponent<SFEditorLobby>();
			lb.GooEditor = editor;

			// The three modes, one on at a time.
			Toggle[] modes = Choice(root, "Modes", -440, 320, false, "LocalLevelsButton", "DownloadedLevelsButton", "RemoteLevelsButton");
			// Only the local and remote toggles are stored; the downloaded one is reached only
			// through its listener.
			lb.LocalLevelsButton = modes[0];
			lb.RemoteLevelsButton = modes[2];
			// Switched on before the listeners are added, so no mode handler runs during building.
			modes[0].isOn = true;
			modes[0].onValueChanged.AddListener(lb.OnLocalButtonChanged);
			modes[1].onValueChanged.AddListener(lb.OnDownloadedButtonChanged);
			modes[2].onValueChanged.AddListener(lb.OnRemoteButtonChanged);

			// The list: rows are clones of the template (child 0), one selected at a time.
			RectTransform view = Ui("LevelList", root, -350, -20, 500, 520);
			view.gameObject.AddComponent<Image>();
			lb.ScrollRect = view.gameObject.AddComponent<ScrollRect>();
			// The content starts with zero height; LevelRows sets it to 50 per shown row.
			RectTransform content = Ui("Content", view, 0, 260, 480, 0);
			content.pivot = new Vector2(0.5f, 1);
			lb.ScrollRect.content = content;
			content.gameObject.AddComponent<LevelRows>();
			ToggleGroup rows = content.gameObject.AddComponent<ToggleGroup>();
			// A y of -25 matches the first slot LevelRows gives: half a 50-high row below the top.
			RectTransform row = Ui("LevelInfoTemplate", content, 0, -25, 480, 50);
			row.gameObject.AddComponent<Image>();
			Toggle rowToggle = row.gameObject.AddComponent<Toggle>();
			rowToggle.isOn = true;
			rowToggle.group = rows;
			rowToggle.onValueChanged.AddListener(row.gameObject.AddComponent<SFToggleable>().OnToggle);
			// LevelRows reads this Name child's Text, so every shown row must keep it.
			Txt("Name", row, -120, 0);
			Ui("Downloaded", row, 100, 0, 30, 30).gameObject.AddComponent<Image>();
			Fill("RatingImage", row, 160);
			Fill("DifficultyImage", row, 220);
			// Inactive, so LevelRows neither places nor counts it, and Screen leaves it out.
			row.gameObject.SetActive(false);
			lb.LevelInfoTemplate = row.gameObject;
			// The arrows sit at ±275, just outside the view's half height of 260.
			lb.ScrollUpArrow = Ui("ScrollUpArrow", view, 0, 275, 40, 20).gameObject.AddComponent<Image>();
			lb.ScrollDownArrow = Ui("ScrollDownArrow", view, 0, -275, 40, 20).gameObject.AddComponent<Image>();

			// The selected level's details and buttons.
			RectTransform details = Ui("Details", root, 250, 0, 700, 600);
			lb.DetailsParent = details.gameObject;
			lb.LevelNameText = Txt("LevelNameText", details, 0, 260);
			lb.AuthorText = Txt("AuthorText", details, 0, 220);
			lb.LevelDescText = Txt("LevelDescText", details, 0, 180);
			lb.ThumbnailImage = Ui("Thumbnail", details, 0, 60, 256, 144).gameObject.AddComponent<Image>();
			lb.StatusText = Txt("StatusText", details, 0, -40);
			// The level buttons sit 100 apart along y = -200, from x -300 to 300, with Remove
			// below Upload.
			lb.EditButton = Btn("EditButton", details, -300, -200, lb.OnEditButtonClicked);
			lb.PropsButton = Btn("PropsButton", details, -200, -200, lb.OnEditPropertiesButtonClicked);
			lb.DeleteButton = Btn("DeleteButton", details, -100, -200, lb.OnDeleteButtonClicked);
			lb.PlayButton = Btn("PlayButton", details, 0, -200, lb.OnPlayButtonClicked);
			lb.UploadButton = Btn("UploadButton", details, 100, -200, lb.OnUploadButtonClicked);
			lb.DownloadButton = Btn("DownloadButton", details, 200, -200, lb.OnDownloadButtonClicked);
			lb.RateButton = Btn("RateButton", details, 300, -200, lb.OnRateButtonClicked);
			lb.RemoveButton = Btn("RemoveButton", details, 100, -260, lb.OnRemoveButtonClicked);

			lb.NewLevelButton = Btn("NewLevelButton", root, -540, -320, lb.OnNewButtonClicked);
			lb.SortButton = Btn("SortButton", root, -440, -320, lb.OnSortButtonClicked);
			Btn("LobbyExitButton", root, 580, 320, lb.OnExitButtonClicked);
			RectTransform paging = Ui("PagingControls", root, -250, -320, 300, 50);
			lb.PagingControls = paging.gameObject;
			Btn("PrevPageButton", paging, -100, 0, lb.OnPrevPageButtonClicked);
			lb.PageText = Txt("PageText", paging, 0, 0);
			Btn("NextPageButton", paging, 100, 0, lb.OnNextPageButtonClicked);
			RectTransform userPanel = Ui("UserNamePanel", root, 300, 320, 400, 50);
			lb.UserNamePanel = userPanel.gameObject;
			lb.UserNameText = Txt("UserNameText", userPanel, -60, 0);
			Btn("ChangeNameButton", userPanel, 120, 0, lb.OnChangeNameButtonClicked);
			userPanel.gameObject.SetActive(false);

			// The dialogs; the user name and rate dialogs are found by type, so only their Panel hides.
			SFLevelPropertiesDialog props = lb.PropertiesDialog = Dialog("PropertiesDialog", root).gameObject.AddComponent<SFLevelPropertiesDialog>();
			props.NameField = Field("LevelNameField", props.transform, 120);
			props.DescriptionField = Field("LevelDescField", props.transform, 60);
			// One toggle per music clip, named Music1, Music2 and so on, so EditorMusic and its
			// clips must be set before this runs.
			string[] music = new string[editor.EditorMusic.MusicClips.Length];
			for (int i = 0; i < music.Length; i++)
				music[i] = "Music" + (i + 1);
			props.MusicToggles = Choice(props.transform, "MusicToggles", -100, 0, true, music);
			// No handler is passed, so Tgl gives it a Text child instead.
			props.AllowEditToggle = Tgl("AllowEditToggle", props.transform, 0, -60, null);
			OkCancel("Properties", props.transform, props.OnButtonClicked);

			SFEditorSortingDialog sort = lb.SortingDialog = Dialog("SortingDialog", root).gameObject.AddComponent<SFEditorSortingDialog>();
			// Sorting always keeps one choice on, while the music, rating and difficulty groups
			// can all be switched off.
			sort.SortingToggles = Choice(sort.transform, "SortingToggles", -150, 120, false, "SortNewest", "SortBestRated", "SortName", "SortAuthor");
			sort.LevelNameField = Field("NameFilterField", sort.transform, 40);
			sort.AuthorField = Field("AuthorFilterField", sort.transform, -20);
			OkCancel("Sorting", sort.transform, sort.OnButtonClicked);

			SFEditorUserNameDialog nameDialog = Go("UserNameDialog", root, typeof(RectTransform)).AddComponent<SFEditorUserNameDialog>();
			nameDialog.Panel = Dialog("UserNameDialogPanel", nameDialog.transform).gameObject;
			nameDialog.UserNameField = Field("UserNameField", nameDialog.Panel.transform, 40);
			OkCancel("UserName", nameDialog.Panel.transform, nameDialog.OnButtonClicked);

			SFRateDialog rate = Go("RateDialog", root, typeof(RectTransform)).AddComponent<SFRateDialog>();
			rate.Panel = Dialog("RateDialogPanel", rate.transform).gameObject;
			rate.LevelNameText = Txt("RateLevelName", rate.Panel.transform, 0, 140);
			rate.RatingToggles = Choice(rate.Panel.transform, "RatingToggles", -200, 70, true, "Rating1", "Rating2", "Rating3", "Rating4", "Rating5");
			rate.DifficultyToggles = Choice(rate.Panel.transform, "DifficultyToggles", -200, 10, true, "Difficulty1", "Difficulty2", "Difficulty3", "Difficulty4", "Difficulty5");
			OkCancel("Rate", rate.Panel.transform, rate.OnButtonClicked);
		}

		// A hidden panel with a backdrop.
		static RectTransform Dialog(string name, Transform parent)
		{
			// 600x400 and inactive from the start, so a component added to it afterwards starts
			// inactive too.
			RectTransform rt = Ui(name, parent, 0, 0, 600, 400);
			rt.gameObject.AddComponent<Image>();
			rt.gameObject.SetActive(false);
			return rt;
		}

		static void OkCancel(string prefix, Transform parent, System.Action<bool> clicked)
		{
			// Makes prefix + Ok and prefix + Cancel (for example RateOk and RateCancel), 60 to
			// either side of centre at y = -150, both calling one handler: true for Ok, false for
			// Cancel.
			Btn(prefix + "Ok", parent, -60, -150, () => clicked(true));
			Btn(prefix + "Cancel", parent, 60, -150, () => clicked(false));
		}

		// A row of toggles in one group, named as given.
		static Toggle[] Choice(Transform parent, string name, float x, float y, bool allowSwitchOff, params string[] names)
		{
			// The box is 100 wide per toggle and each toggle sits 100 further right, in the order
			// of names, which is also the order of the returned array.
			RectTransform box = Ui(name, parent, x, y, 100 * names.Length, 50);
			ToggleGroup group = box.gameObject.AddComponent<ToggleGroup>();
			group.allowSwitchOff = allowSwitchOff;
			Toggle[] toggles = new Toggle[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				toggles[i] = Tgl(names[i], box, 100 * i, 0, null);
				toggles[i].group = group;
			}
			return toggles;
		}

		static InputField Field(string name, Transform parent, float y)
		{
			RectTransform rt = Ui(name, parent, 0, y, 300, 40);
			rt.gameObject.AddComponent<Image>();
			InputField field = rt.gameObject.AddComponent<InputField>();
			// The child named Text shows the value; the field itself is reached by its name, as in
			// 'type LevelNameField My Level'.
			field.textComponent = Txt("Text", rt, 0, 0);
			return field;
		}

		static void Fill(string name, Transform row, float x)
		{
			Image image = Ui(name, row, x, 0, 50, 20).gameObject.AddComponent<Image>();
			// Being Filled makes Screen report it as [fill N]; it takes no raycasts, so presses go
			// past it to what lies under it.
			image.type = Image.Type.Filled;
			image.raycastTarget = false;
		}

		// Player side, as the list's layout group: stacks the rows, sizes the content, and names each row
		// Level_NAME (spaces as '_') so that `click` finds it.
		class LevelRows : MonoBehaviour
		{
			/// <summary>
			/// Runs after every Update, so rows added during a frame are placed in the same frame.
			/// With three shown rows they sit at y -25, -75 and -125, and the content becomes 150
			/// high.
			/// </summary>
			void LateUpdate()
			{
				RectTransform content = (RectTransform)transform;
				int shown = 0;
				foreach (Transform row in transform)
				{
					if (!row.gameObject.activeSelf)
						continue;
					row.localPosition = new Vector3(0, -25 - 50 * shown++, 0);
					// A level named 'My Level' gives 'Level_My_Level'; two rows with the same
					// level name get the same object name, and click reaches only one of them.
					row.name = "Level_" + row.Find("Name").GetComponent<Text>().text.Replace(' ', '_');
				}
				content.sizeDelta = new Vector2(content.sizeDelta.x, 50 * shown);
			}
		}
	}
}
