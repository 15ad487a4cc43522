/*
 * Drives the level-select map. It builds the Soomla LevelUp world for the level buttons once. It
 * then reads gate, mission and completion state to lock buttons, attach mode buttons and gears,
 * and count crystals. Clicking or focusing a button animates the scroll view and camera onto it
 * and shows the matching mission text. Picking a mode leg stores the mode and level in
 * SFGooGlobals and starts loading. After a completed level, the disabled loader triggers focusing
 * the next level, which either plays its unlock animation or is unlocked at once while the walker
 * moves on; _selectedLevelButton and CameraFocus are shared by these paths and the back button
 * unwinds them in order.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Soomla;
using Soomla.Levelup;
using System.Linq;

public class SFMapScreen : MonoBehaviour
{
    #region External_References

    [SerializeField]
    public SFChapter[] Chapters;

    public SFStartScreen StartScreen;
    public SFGooLevelLoader GooLevelLoader;
    public Camera MainCamera;
    public Text MissionText;
    public GameObject NormalButtonTemplate;
    public GameObject TimeTrialButtonTemplate;
    public GameObject SurvivalButtonTemplate;
    public GameObject ChallengeButtonTemplate;
    public GameObject MissionGearTemplate;
    public SFTheButton BackButton;
    public Button NextButton;
    public Button PrevButton;
    public Text CrystalCountText;
    public SFSplineWalker Walker;
    public SFTheButton MapUpgradeButton;
    public SFPowerUpsDialog UpgradeDialog;
    public ScrollRect ScrollRect;
    /// <summary>
    /// Read every frame by Update to widen the camera zoom while scrolling; nothing in this class
    /// writes it.
    /// </summary>
    public Vector2 scroll_velocity;
    public Canvas StaticObjectsCanvas;

    #endregion

    #region Private_Members
    private float _oldZpos;
    /// <summary>
    /// The one level button currently selected, or null; set by a click or by the unlock animation
    /// and cleared by UnSelectLevel.
    /// </summary>
    private SFLevelButton _selectedLevelButton;
    private SFScrollRectSnapper _scrollRectSnapper;
    /// <summary>
    /// Target camera z that Update computes from scroll_velocity.
    /// </summary>
    private float _camZoom;
    private Vector3 _oldCameraPos = default(Vector3);
    #endregion

    #region Public_Members
    /// <summary>
    /// True once FocusCamera finishes; while set, Update stops adjusting the zoom, and the back
    /// button clears it when it unselects a level.
    /// </summary>
    [HideInInspector] public bool CameraFocus;

    /// <summary>
    /// Buttons are expected in LevelIndex order starting at 1, because the preceding level is read
    /// as LevelButtons[LevelIndex - 2], e.g. level 5 reads array position 3, which is level 4.
    /// </summary>
    public SFLevelButton[] LevelButtons;
    #endregion

    #region Chapter_Class

    [System.Serializable]
    public class SFChapter
    {
        [SerializeField]
        public int NumberOfLevels;
    }

    #endregion

    #region Level_Texts

    /// <summary>
    /// SetMissionText picks one of these texts for MissionText from the button's boss flag and its
    /// completed modes.
    /// </summary>
    [Header("Level Texts")]
    [Tooltip("Information text for boss level buttons")]
    public string BossText = "Defeat the level boss to unlock the energy crystal";
 
    [Tooltip("Information text when all the modes are completed and player has acquired the crystal")]
    public string AllCompletedText = "You have unlocked the energy crystal for this level";

    [Tooltip("If Normal Mode is not completed and level has also a survival mode")]
    public string NormalModeNotToSurvivalText = "Collect 80% of all blobs to unlock survival mode";

    [Tooltip("If Normal Mode is not completed and level has only this mode")]
    public string NormalModeOnlyText = "Collect 80% of all blobs to unlock the energy crystal";

    [Tooltip("If Normal Mode is completed and level has a survival mode which is not completed")]
    public string NormalModeCompletedToSurvivalText = "Complete survival mode to unlock time trial mode";

    [Tooltip("If Normal Mode is completed and level has a survival mode which is also completed and there is also an uncompleted time trial mode")]
    public string NormalModeCompletedToTimeTrialText = "Complete time trial model to unlock the energy crystal";

    #endregion

    private void Awake()
    {
        _scrollRectSnapper = GetComponentInChildren<SFScrollRectSnapper>();
    }

    public void Start()
    {
        SFDebug.Log("Start called setting listener for loaderdisabled");
        // OnLoaderDisabled runs the unlock sequence when the player returns from a finished level.
        SFEventDelegator.AddListener(SFEvents.SF_LOADER_DISABLED, OnLoaderDisabled);

        BackButton.OnClickAction = OnMapBackButtonClicked;
        MapUpgradeButton.OnClickAction = OnUpgradeButtonClicked;
        _oldZpos = MainCamera.transform.position.z;

        // Must run before the loop below, which looks up gates and missions by the same prefix
        // plus UniqueId ids built there.
        SetupSoomlaWorld();

        var crystalCount = 0;
        var unlockIndex = -1;
        // Path index n is level n+1, so the level after the one just played is LevelIndex n+2;
        // e.g. path index 2 means level 3 was played and level 4 is the unlock candidate.
        if (SFGooGlobals.LevelCompleted)
        {
            var curIndex = Walker.GetCurrentPathIndex();
            curIndex = curIndex + 1;
            var unlockLevelBtn = LevelButtons.FirstOrDefault((b) => b.LevelIndex == curIndex + 1);
            if (unlockLevelBtn != null)
                unlockIndex = unlockLevelBtn.LevelIndex;
        }

        foreach (var levelButton in LevelButtons)
        {
            levelButton.OnSelected = OnLevelButtonClicked;
            levelButton.OnLegClickedAction = OnLegClicked;
            levelButton.OnUnLocked = OnLevelButtonUnLocked;
            levelButton.OnUnLockedFinished = OnLevelButtonUnLockedFinished;
            levelButton.OnFocus = OnLevelButtonFocus;
            var bLocked = false;

            // First and bonus levels have no gate (SetupSoomlaWorld).
            if (levelButton.IsFirstLevel || levelButton.IsBonusLevel)
            {
                bLocked = false;
                levelButton.SetLocked(false);
            }
            else
            {
                // A gate exists only for levels that are neither first nor bonus, matching
                // SetupSoomlaWorld.
                var gate = SoomlaLevelUp.GetGate(SFGooGlobals.IdGate + levelButton.UniqueId);
                bLocked = !gate.IsOpen();

                var precedingLevel = LevelButtons[levelButton.LevelIndex - 2];
                // An open gate still shows as locked when this is the unlock candidate and its
                // predecessor has been completed exactly once, leaving the unlock animation to
                // OnLoaderDisabled; after later completions it shows unlocked at once.
                levelButton.SetLocked(bLocked || (levelButton.LevelIndex == unlockIndex && GetLevelCompletedTimes(SFGooGlobals.IdLevel + precedingLevel.UniqueId) == 1));
            }

            // Slot 0 holds the normal button, or the challenge button for boss levels, and is
            // enabled whenever the gate is open.
            if (!levelButton.IsBossLevel)
                levelButton.AttachButton(NormalButtonTemplate, 0, !bLocked);
            else 
                    levelButton.AttachButton(ChallengeButtonTemplate, 0, !bLocked);

            var mission = SoomlaLevelUp.GetMission(SFGooGlobals.IdCollectibleMission + levelButton.UniqueId);
            levelButton.AttachGear(MissionGearTemplate, 0, mission.IsCompleted());
            levelButton.NormalModeCompleted = mission.IsCompleted();

            if (levelButton.HasSurvival)
            {
                // The survival button in slot 1 is enabled only once the collectible mission is
                // complete.
                levelButton.AttachButton(SurvivalButtonTemplate, 1, mission.IsCompleted());
                mission = SoomlaLevelUp.GetMission(SFGooGlobals.IdSurvivalMission + levelButton.UniqueId);
                levelButton.AttachGear(MissionGearTemplate, 1, mission.IsCompleted());
                levelButton.SurvivalModeCompleted = mission.IsCompleted();
            }

            if (levelButton.HasTimeTrial)
            {
                // Here mission is the survival mission when the level has survival, otherwise the
                // collectible mission, so time trial is enabled by whichever mode comes before it.
                levelButton.AttachButton(TimeTrialButtonTemplate, 2, mission.IsCompleted());
                mission = SoomlaLevelUp.GetMission(SFGooGlobals.IdTimeTrialMission + levelButton.UniqueId);
                levelButton.AttachGear(MissionGearTemplate, 2, mission.IsCompleted());
                levelButton.TimetrialModeCompleted = mission.IsCompleted();
            }

            // mission now holds the last mode's mission (time trial, else survival, else
            // collectible), and the level adds a crystal only when that one is complete.
            if (mission.IsCompleted())
                crystalCount++;
        }

        // E.g. three qualifying levels show " x 3".
        CrystalCountText.text = " x " + crystalCount;

        SFTimerManager.GetInstance().AddTimer(0.1f, () =>
        {
            SFTutorial.ShowTutorial("TutorialMapScreenUpgrades");
        });
    }

    public void OnEnable()
    {
        // Turning the canvas off and on again makes Unity re-run OnDisable and OnEnable on its
        // children each time the map is shown.
        StaticObjectsCanvas.gameObject.SetActive(false);
        StaticObjectsCanvas.gameObject.SetActive(true);

        Walker.OnMapScreenEnabled();
        // Jumps the scroll view straight to the walker's current level without animation; if no
        // button has that index, the rest, including the crystal glow, is skipped.
        var levelIndex = Walker.GetCurrentPathIndex() + 1;
        var levelButton = LevelButtons.FirstOrDefault(b => b.LevelIndex == levelIndex);
        if (levelButton == null)
            return;

        float horzPos, vertPos;
        GetButtonNormalizedScrollPosition(levelButton, out horzPos, out vertPos);
        ScrollRect.horizontalNormalizedPosition = horzPos;
        ScrollRect.verticalNormalizedPosition = vertPos;

        // The flag is consumed here, so the upgrade button glows once per gained crystal.
        if (SFGooGlobals.GainedCrystal)
        {
            SFGooGlobals.GainedCrystal = false;
            MapUpgradeButton.PlayGlowEffect();
        }
    }

    public void Update()
    {

        // Escape acts exactly like the back button.
        if (Input.GetKeyDown(KeyCode.Escape))
            OnMapBackButtonClicked();

        if (!CameraFocus)
        {
            // Faster scrolling pulls the camera back: at zero velocity -20 clamps to -38, a
            // magnitude of 100 gives -40, and 125 or more reaches -45.
            _camZoom = Mathf.Clamp(-20.0f - scroll_velocity.magnitude / 5.0f, -45, -38);
            // Lerping by deltaTime covers that fraction of the remaining distance each frame, so
            // the zoom eases toward its target.
            float nextZPosOfMain = Mathf.Lerp(MainCamera.transform.position.z, _camZoom, Time.deltaTime);
            MainCamera.transform.position = new Vector3(MainCamera.transform.position.x, MainCamera.transform.position.y, nextZPosOfMain);
            
        }

    }

    #region Soomla Level Settings

    public void SetupSoomlaWorld()
    {
        // Runs only while no world exists, so showing the map again reuses the world already
        // initialized.
        if (SoomlaLevelUp.InitialWorld == null)
        {
            World world1 = new World("world1");

            foreach (var levelButton in LevelButtons)
            {
                Level level = new Level(SFGooGlobals.IdLevel + levelButton.UniqueId);
                level.Name = levelButton.LevelName;
                world1.AddInnerWorld(level);

                // Other levels open once the preceding level, at array position LevelIndex - 2,
                // has been completed.
                if (!levelButton.IsFirstLevel && !levelButton.IsBonusLevel)
                {
                    var precedingLevel = LevelButtons[levelButton.LevelIndex - 2];
                    level.Gate = new WorldCompletionGate(SFGooGlobals.IdGate + levelButton.UniqueId, SFGooGlobals.IdLevel + precedingLevel.UniqueId);
                }
                
                // Collectible percentage, where higher is better; its mission needs a record of
                // 100.
                Score collectibleScore = new Score(SFGooGlobals.IdCollectibleScore + levelButton.UniqueId, levelButton.LevelName + " Collectible Percentage", true);
                level.AddScore(collectibleScore);
                Mission collectibleMission = new RecordMission(SFGooGlobals.IdCollectibleMission + levelButton.UniqueId, levelButton.LevelName + " All Collectibles", collectibleScore.ID, 100);
                level.AddMission(collectibleMission);

                if (levelButton.HasSurvival)
                {
                    // Death count, where lower is better, starting at 100; its mission needs a
                    // record of 0 deaths.
                    Score survivalScore = new Score(SFGooGlobals.IdSurvivalScore + levelButton.UniqueId, levelButton.LevelName + " Death Count", false);
                    survivalScore.StartValue = 100;
                    level.AddScore(survivalScore);
                    Mission survivalMission = new RecordMission(SFGooGlobals.IdSurvivalMission + levelButton.UniqueId, levelButton.LevelName + " No Lives Lost", survivalScore.ID, 0);
                    level.AddMission(survivalMission);
                }

                if (levelButton.HasTimeTrial)
                {
                    // Best time starts at 100000 and lower is better; its mission needs a record
                    // of TimeTrialSecs.
                    var topScore = 100000;
                    Score timeTrialScore = new Score(SFGooGlobals.IdTimeTrialScore + levelButton.UniqueId, levelButton.LevelName + " Best Time", false);
                    timeTrialScore.StartValue = topScore;
                    level.AddScore(timeTrialScore);
                    Mission timeTrialMission = new RecordMission(SFGooGlobals.IdTimeTrialMission + levelButton.UniqueId, levelButton.LevelName + " Time Trial", timeTrialScore.ID, levelButton.TimeTrialSecs);
                    // The mission's RecordGate is also given the desired record and the score id
                    // explicitly.
                    var timeTrialGate = (RecordGate)timeTrialMission.Gate;
                    timeTrialGate.DesiredRecord = levelButton.TimeTrialSecs;
                    timeTrialGate.AssociatedScoreId = timeTrialScore.ID;
                    
                    level.AddMission(timeTrialMission);
                }
            }

            SoomlaLevelUp.Initialize(world1);
        }
    }

    /// <summary>
    /// This method is called when one of the level button is clicked. It shows mode leg
    /// buttons for that level.
    /// </summary>
    public void OnLevelButtonClicked(SFLevelButton levelButton)
    {
        // Clicking the selected button again, or clicking a locked button, does nothing.
        if (_selectedLevelButton == levelButton)
            return;

        if (levelButton != null && levelButton.IsLocked())
            return;

        if (_selectedLevelButton)
            _selectedLevelButton.SetSelected(false);

        Animator anim = GetComponent<Animator>();
        anim.SetBool("IsLevelSelected", true);

        // The walker heads for path index LevelIndex - 1 before the camera focus starts.
        SnapToLevel(levelButton.LevelIndex);
        
        _selectedLevelButton = levelButton;

        FocusCamera(levelButton);

        SetMissionText(levelButton);

        _selectedLevelButton.SetSelected(true);
    }


    /// <summary>
    /// This method is called when one of the level button is unlocked anim because previous level is completed.
    /// It shows mode leg buttons for that level.
    /// </summary>
    public void OnLevelButtonUnLocked(SFLevelButton levelButton)
    {
        // Works like a click but skips the lock check, the walker move and the camera focus.
        if (_selectedLevelButton == levelButton)
            return;

        if (levelButton == null)
            return;

        if (_selectedLevelButton)
            _selectedLevelButton.SetSelected(false);

        var anim = GetComponent<Animator>();
        anim.SetBool("IsLevelSelected", true);

        _selectedLevelButton = levelButton;

        SetMissionText(levelButton);

        _selectedLevelButton.SetSelected(true);
    }

    private void OnLevelButtonUnLockedFinished(SFLevelButton button)
    {
        // Path index n is level n+1, so destination path index n+1 is the level after the current
        // one.
        var currentLevelIndex = Walker.GetCurrentPathIndex() + 1;
        button.OnButtonUnLocked();
        Walker.SetDestinationIndex(currentLevelIndex, 0.7f);
    }

    /// <summary>
    /// This method is called when one of the level button is focused. It shows only mission text
    /// </summary>
    public void OnLevelButtonFocus(SFLevelButton levelButton)
    {
        if (_selectedLevelButton == levelButton)
            return;

        if (levelButton == null)
            return;

        // Only the mission text changes, and only after the focus animation completes; the
        // selection stays as it was.
        FocusCamera(levelButton, () => SetMissionText(levelButton));
    }

    private void SetMissionText(SFLevelButton levelButton)
    {
        // Checks run in order: boss text, then the first unfinished mode among normal, survival
        // and time trial, otherwise AllCompletedText.
        if (levelButton.IsBossLevel)
        {
            MissionText.text = BossText;
        }
        else
        {
            MissionText.text = AllCompletedText;
            if (!levelButton.NormalModeCompleted)
            {
                if (levelButton.HasSurvival)
                    MissionText.text = NormalModeNotToSurvivalText;
                else
                    MissionText.text = NormalModeOnlyText;
            }
            else if (levelButton.HasSurvival && !levelButton.SurvivalModeCompleted)
            {
                MissionText.text = NormalModeCompletedToSurvivalText;
            }
            else if (levelButton.HasTimeTrial && !levelButton.TimetrialModeCompleted)
            {
                MissionText.text = NormalModeCompletedToTimeTrialText;
            }
        }
    }

    /// <summary>
    /// This method is called when the mode leg buttons are clicked
    /// </summary>
    public void OnLegClicked(int index)
    {
        // Index 0, 1 and 2 map to Normal, Survival and TimeTrial; any other index keeps the
        // previous mode.
        if (index == 0)
            SFGooGlobals.GooPlayMode = SFGooPlayMode.Normal;
        else if (index == 1)
            SFGooGlobals.GooPlayMode = SFGooPlayMode.Survival;
        else if (index == 2)
            SFGooGlobals.GooPlayMode = SFGooPlayMode.TimeTrial;

        // Stores the button's UniqueId, not its 1-based LevelIndex.
        SFGooGlobals.LevelIndex = _selectedLevelButton.UniqueId;
        
        OnLoadLevel();
    }
    /// <summary>
    /// This method is called when the level loading must begin
    /// </summary>
    public void OnLoadLevel()
    {
        if (_selectedLevelButton == null)
            return;

        // If no loader instance exists, the referenced one is activated; otherwise the referenced
        // loader component is destroyed and the existing instance does the loading.
        if (SFGooLevelLoader.GetInstance() == null)
        {
            GooLevelLoader.gameObject.SetActive(true);
        }
        else
        {
            Destroy(GooLevelLoader);
        }

        SFGooGlobals.CurrentLevelName = _selectedLevelButton.LevelNameText.text;
        SFGooGlobals.DeathCount = 0;

        SFCameraPoint.gzoom = 0;

        // Level 1 in normal mode loads the intro scene; otherwise, after 0.05 s, the loader loads
        // the scene named by the level index, e.g. LevelIndex 7 loads "7".
        if (_selectedLevelButton.LevelIndex == 1 && SFGooGlobals.GooPlayMode == SFGooPlayMode.Normal)
            Application.LoadLevel("intro");
        else
            SFTimerManager.GetInstance().AddTimer(0.05f, () => SFGooLevelLoader.GetInstance().LoadLevel("" + _selectedLevelButton.LevelIndex), true);
    }

    #endregion

    #region Level_Selection

    /// <summary>
    /// This method is called to set level index and button group starting locations
    /// to focus on that level
    /// </summary>
    public void SnapToLevel(int levelIndex)
    {
        // Level indexes start at 1, and an index with no matching button leaves the walker
        // untouched.
        if (levelIndex < 1)
            return;

        var levelButton = LevelButtons.FirstOrDefault(x => x.LevelIndex == levelIndex);
        if (levelButton == null)
            return;

        // Level L sits at walker path index L - 1.
        Walker.SetDestinationIndex(levelIndex - 1);
        Walker.gameObject.SetActive(true);
    }
    #endregion

    private void OnLoaderDisabled()
    {
        SFDebug.Log("OnLoaderDisabled LevelCompleted=" + SFGooGlobals.LevelCompleted);
        
        if (!SFGooGlobals.LevelCompleted)
            return;

        // Clearing the flag makes the sequence run once per completed level.
        SFGooGlobals.LevelCompleted = false;

        
        var curIndex = Walker.GetCurrentPathIndex();
        curIndex = curIndex + 1;
        var unlockLevelBtn = LevelButtons.FirstOrDefault((b) => b.LevelIndex == curIndex + 1);
        if (unlockLevelBtn == null)
            return;

        
        // The camera focuses on the candidate first; endHandler runs after the focus animation.
        FocusCamera(unlockLevelBtn, endHandler: () =>
        {
            var precedingLevel = LevelButtons[unlockLevelBtn.LevelIndex - 2];
            // The first completion of the preceding level plays the unlock animation; later
            // completions mark the level unlocked directly and send the walker to path index
            // curIndex, which is the candidate level.
            if (GetLevelCompletedTimes(SFGooGlobals.IdLevel + precedingLevel.UniqueId) == 1)
                unlockLevelBtn.UnLock();
            else
            {
                unlockLevelBtn.OnButtonUnLocked();
                Walker.SetDestinationIndex(curIndex, 0.7f);
            }
        });

    }

    #region Helpers/Utility Methods

    public static int GetCrystalCount()
    {
        World world1 = SoomlaLevelUp.InitialWorld;
        // Returns 1 while the world is not initialized yet.
        if (world1 == null) return 1; // not initialized yet

        var completedLevels = new Dictionary<int, bool>();
        int crystalCount = 0;

        // A level counts when every one of its missions is complete; a level with no missions also
        // counts.
        foreach (var level in world1.InnerWorldsList)
        {
            var completed = true;
            foreach (var scoreMission in level.Missions)
            {
                if (!scoreMission.IsCompleted())
                    completed = false;
            }

            if (completed)
                crystalCount++;
        }

        return crystalCount;
    }

    private void FocusCamera(SFLevelButton levelButton, UnityAction afterFocusHandler = null, UnityAction endHandler = null)
    {
        float horzPos, vertPos;
        GetButtonNormalizedScrollPosition(levelButton, out horzPos, out vertPos);



        var cur_x = ScrollRect.horizontalNormalizedPosition;
        var cur_y = ScrollRect.verticalNormalizedPosition;
        var cur_z = MainCamera.transform.position.z;

        // The target zoom depth comes from the navigation manager, with separate values for mobile
        // and PC.
        var target_z = Application.isMobilePlatform ? SFSingleton<SFNavigationManager>.Instance.MobileFocus : SFSingleton<SFNavigationManager>.Instance.PcFocus;

        // Animates val from 0 to 1 over 0.5 s, interpolating from the positions captured above, so
        // a focus started mid-animation begins wherever the view currently is.
        SFTimerManager.GetInstance().AddAnimator(0, 1, 0.5f, (float val) =>
        {
            var next_x = Mathf.Clamp(Mathf.Lerp(cur_x, horzPos, val), 0.0f, 1.0f);
            // The vertical target sits 0.02 below the centred position; clamping keeps both axes
            // within 0 to 1.
            var next_y = Mathf.Clamp(Mathf.Lerp(cur_y, vertPos - 0.02f, val), 0.0f, 1.0f);
            ScrollRect.horizontalNormalizedPosition = next_x;
            ScrollRect.verticalNormalizedPosition = next_y;
            MainCamera.transform.position = new Vector3(MainCamera.transform.position.x, MainCamera.transform.position.y, Mathf.Lerp(cur_z, target_z, val));

            // CameraFocus is set and afterFocusHandler is called only on the callback where val is
            // exactly 1.
            if (val == 1.0f)
            {
                CameraFocus = true;
                
                if (afterFocusHandler != null)
                    afterFocusHandler();
            }
        }, false, 0.0f, "default", true, endHandler);
    }

    /// <summary>
    /// This method is used to find percentage position of the specified level button 
    /// on scroll rect view port according to content
    /// </summary>
    private void GetButtonNormalizedScrollPosition(SFLevelButton levelButton, out float horzPos, out float vertPos)
    {
        var content = ScrollRect.content.GetComponent<RectTransform>();
        var viewPort = ScrollRect.GetComponent<RectTransform>();
        var button = levelButton.GetComponent<RectTransform>();

        var contentCorners = new Vector3[4];
        var viewPortCorners = new Vector3[4];
        var buttonCorners = new Vector3[4];
        content.GetWorldCorners(contentCorners);
        viewPort.GetWorldCorners(viewPortCorners);
        button.GetWorldCorners(buttonCorners);
     
        // Corner 0 is bottom-left and corner 2 is top-right. p is the offset of the viewport
        // origin from the content origin that centres the button, e.g. content 2000 wide, viewport
        // 800 wide and button centre 1000 from the content's left give p.x = 600 and horzPos = 600
        // / 1200 = 0.5.
        var b = contentCorners[2] - contentCorners[0];
        var v = viewPortCorners[2] - viewPortCorners[0];
        var p = ((buttonCorners[2] + buttonCorners[0]) * 0.5f - (v * 0.5f)) - contentCorners[0];

        // Buttons near the content edges yield values outside 0 to 1; FocusCamera clamps them and
        // OnEnable assigns them as they are.
        horzPos = p.x / (b.x - v.x);
        vertPos = p.y / (b.y - v.y);
    }

    public void UnSelectLevel()
    {
        // Does nothing when no level is selected.
        if (_selectedLevelButton)
        {
            Animator anim = GetComponent<Animator>();
            anim.SetBool("IsLevelSelected", false);

            BackButton.gameObject.SetActive(true);

            _selectedLevelButton.SetSelected(false);
            _selectedLevelButton = null;
        }
    }

    public void OnMapBackButtonClicked()
    {
        if (SFTutorial.IsTutorialActive())
            return;

        // Each press undoes one layer in turn: it closes the upgrade dialog, otherwise unselects
        // the level, otherwise leaves for the start screen.
        if (UpgradeDialog.gameObject.active)
        {
            UpgradeDialog.gameObject.SetActive(false);
        }
        else if (_selectedLevelButton != null)
        {
            UnSelectLevel();
            // Clearing CameraFocus lets Update resume zooming.
            CameraFocus = false;
        }
        else
        {
            // With a screen fader, the screen swap happens inside the fade-out callback; without
            // one, it happens immediately.
            if (SFScreenFader.GetInstance() != null)
            {
                SFScreenFader.GetInstance().FadeOut(0.3f, () =>
                {
                    gameObject.SetActive(false);
                    StartScreen.gameObject.SetActive(true);
                    SFScreenFader.GetInstance().FadeIn(0.5f, () =>
                    {
                    });
                });
            }
            else
            {
                gameObject.SetActive(false);
                StartScreen.gameObject.SetActive(true);
            }
            // Menu music starts right away, not after the fade.
            SFSingleton<SFMusicThemeManager>.Instance.StartPlaying(SingleMusicUsage.InMenus);
        }
    }

    public void OnUpgradeButtonClicked()
    {
        UpgradeDialog.gameObject.SetActive(true);
    }

    private int GetLevelCompletedTimes(string levelId)
    {
        var level = SoomlaLevelUp.GetLevel(levelId);
        // Returns the completion count that LevelStorage keeps for the level with this id.
        return LevelStorage.GetTimesCompleted(level);
    }
  

    #endregion
}
