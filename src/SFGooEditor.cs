/*
 * Runs a touch-driven level editor and switches it between editing and playing. Each frame, input
 * passes first through the active painters, then the prefab panel, then the selection gizmo, and
 * only then reaches CheckInput. CheckInput handles drag-to-place, tap selection, the long-press
 * "play from here" button and two-finger pan and zoom. PlayGame saves the scene to "play.goo",
 * spawns the game prefab and lets time run; StopGame tears the game down and reloads that file,
 * reusing most existing objects. _sceneObjects is the shared ordered list of placed objects; the
 * save format and stored object references both depend on its order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class SFGooEditor : MonoBehaviour
{
    /// <summary>
    /// Written first in every saved file. When loading, its Deserialize returns the version number
    /// that decides which later fields DeserializeScene and DeserializeObject read. It also
    /// supplies the thumbnail size and the file name.
    /// </summary>
    public SFEditorLevelInfo EditorLevelInfo = new SFEditorLevelInfo();

    public Camera WorldCamera;
    public GameObject GooGamePrefab;
    public SFEditorLobby EditorLobby;
    public SFFingerPainter FingerPainter;
    public SFSelectionGizmo SelectionGizmo;
    public SFOutlinePainter OutlinePainter;
    public SFOrbsPainter OrbsPainter;
    public SFAnimatorTool AnimatorTool;
    public SFGroupEditor GroupEditor;
    public SFRectGizmo RectGizmo;
    public SFPrefabSpace PrefabSpace;
    public Canvas EditorCanvas;
    public SFMaterialSelector MaterialSelector;
    public GameObject CollectiblePrefab;
    public Button PlayFromHereButton;
    public RectTransform SelectionPanel;
    public Toggle ObjectToggleButton;
    public GameObject InGameUi;
    public GameObject TopButtons;
    public RectTransform ZToolBar;
    public RectTransform CreateToolbar;
    public RectTransform ToggleToolBar;
    public SFEditorMusic EditorMusic;
    public SFEditorEndLevelDialog EndLevelDialog;

    /// <summary>
    /// Set by PlayGame. When true, StopGame hands control back to the lobby, and the in-game UI
    /// stays hidden during play.
    /// </summary>
    [HideInInspector]
    public bool FromLobby;

    public PhysicsMaterial2D SlipperyMaterial;
    
    /// <summary>
    /// PanAndZoom marks that the starting values of a two-finger gesture have been captured.
    /// CheckInput drops back to Idle whenever no finger is down.
    /// </summary>
    private enum SFTouchState
    {
        Idle,
        PanAndZoom,
        Moving
    };

    private SFTouchState _touchState;
    /// <summary>
    /// Screen position of the first finger when a pan began; panning is measured against this
    /// point.
    /// </summary>
    private Vector2 _touchStart;
    /// <summary>
    /// Camera position when the gesture began. Pan and zoom are computed from this baseline each
    /// frame rather than added frame by frame, so no error builds up.
    /// </summary>
    private Vector3 _touchStartCameraPos;
    /// <summary>
    /// Finger spread divided by 20 at gesture start; zoom is the difference from this value.
    /// </summary>
    private float _touchStartMagnitude;
    private bool _isPlaying;
    /// <summary>
    /// Chosen once per two-finger gesture from where the first finger lands, and cleared when all
    /// fingers lift.
    /// </summary>
    private Camera _affectedCamera;
    /// <summary>
    /// Set by the prefab panel's drag callback. While it is non-null, a freshly made object follows
    /// the finger and the selection gizmo is bypassed.
    /// </summary>
    private GameObject _draggedObject;
    /// <summary>
    /// True while the finger is over the world area, left of the prefab panel. On release it
    /// decides whether the dragged object is kept or destroyed.
    /// </summary>
    private bool _dragValid;
    /// <summary>
    /// Objects are added on drop, shape accept, clone, load and new, and removed on delete. A saved
    /// reference or group member is stored as an index into this list.
    /// </summary>
    private List<GameObject> _sceneObjects = new List<GameObject>();
    /// <summary>
    /// Snapshot of _sceneObjects taken by LoadScene when reusing. DeserializeObject takes its entry
    /// by file index, which lines up because play.goo is written from the same list just before
    /// play.
    /// </summary>
    private List<GameObject> _reusedObjects;
    /// <summary>
    /// Reference variables met while deserializing, each mapped to a scene index. They are resolved
    /// only after every object exists, because a reference may point to an object later in the
    /// file.
    /// </summary>
    private readonly Dictionary<SFEditorVariable, int> _deserializationReferences = new Dictionary<SFEditorVariable, int>();
    private bool _pressed;
    private Vector2 _pressPosition;
    /// <summary>
    /// -1 means no single-touch timing is running; any touch count other than one resets it.
    /// </summary>
    private float _lastPressTime = -1;
    /// <summary>
    /// Time of the last TouchPhase.Began; the 0.4 s long-press test and the 0.2 s tap test both
    /// measure from it.
    /// </summary>
    private float _touchStartTime;
    /// <summary>
    /// The spline being reshaped in the finger painter, hidden meanwhile. Null means the painter is
    /// creating a new shape.
    /// </summary>
    private SFSpline _editedShape;
    /// <summary>
    /// Selects the world/panel split in SetExpandState: 0, 1 and 2 give the world view 100%, 80%
    /// and 50% of the screen width.
    /// </summary>
    private int _expandState = 1;
    /// <summary>
    /// Expand state saved while the finger painter or play mode collapses the panel, and restored
    /// afterwards.
    /// </summary>
    private int _oldExpandState;
    /// <summary>
    /// World point of the last long press; StopGame resets it to zero.
    /// </summary>
    private Vector3 _playFromHerePos = Vector3.zero;
    /// <summary>
    /// Static, because the static CheckObjectPoint reads it. While false, objects inside a group
    /// cannot be hit on their own.
    /// </summary>
    private static bool _groupSelectionToggled = false;
    /// <summary>
    /// Screen position at touch start; a long press counts only if the finger stays within 10
    /// pixels of it.
    /// </summary>
    private Vector2 _touchStartPos;
    /// <summary>
    /// JPEG bytes from TakeScreenshot, held until StopGame copies them into the level info.
    /// </summary>
    private byte[] _thumbnailData;

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Editing runs with time stopped; PlayGame sets it to 1 and StopGame sets it back to 0.
        Time.timeScale = 0;
        // The finger painter's parent also acts as a flag: CheckInput ignores single touches while
        // it is active.
        FingerPainter.transform.parent.gameObject.SetActive(false);

        PrefabSpace.OnDragStarted = OnPrefabDragStarted;

        // State 0 collapses the prefab panel, so the editor opens with the world filling the
        // screen.
        SetExpandState(0);
        MaterialSelector.OnMaterialSelected = OnMaterialSelected;

        RectGizmo.gameObject.SetActive(false);
        OutlinePainter.gameObject.SetActive(false);

        SFGooGlobals.GooEditor = true;
    }

    void Update()
    {
        // During play all editor input and panel updates are skipped.
        if (_isPlaying)
        {
            return;
        }

        SelectionPanel.gameObject.SetActive(SelectionGizmo.GetSelection().Count > 0);

        if (SFTouchBlocker.IsTouchBlocked())
        {
            return;
        }

        // An active outline or orbs painter takes input first; when CheckInput returns false, that
        // frame's touch goes no further.
        if (OutlinePainter.gameObject.activeSelf && !OutlinePainter.CheckInput())
        {
            return;
        }

        if (OrbsPainter.gameObject.activeSelf && !OrbsPainter.CheckInput())
        {
            return;
        }
        

        // input comes from PrefabSpace first. If it is true, continue to SelectionGizmo
        if (PrefabSpace.UpdateInput())
        {
            // During a drag the gizmo is skipped, so the dragged object keeps following the finger
            // even over selected objects.
            if (_draggedObject != null)
            {
                CheckInput();
            }
            else if (SelectionGizmo.CheckInput())
            {
                CheckInput();
            }
        }
    }

    /// <summary>
    /// Handles one frame of touch after the other tools have let it through. The branches run in a
    /// set order: reference picking, drag follow, press timing, then handling by touch count
    /// (release, single touch, two fingers).
    /// </summary>
    void CheckInput()
    {
        // In reference-picking mode, a single touch assigns the first scene object under the
        // finger that passes the variable's validity check. It then returns even if nothing was
        // hit, so the touch never changes the selection.
        if (Input.touchCount == 1 && SelectionGizmo.ReferenceToggle != null && 
            SelectionGizmo.ReferenceToggle.isOn)
        {
            foreach (GameObject obj in _sceneObjects)
            {
                if (CheckObjectPoint(obj, Input.touches[0].position, WorldCamera))
                {
                    if (SelectionGizmo.ReferenceVariable.IsValidReferenceMethod != null &&
                        !SelectionGizmo.ReferenceVariable.IsValidReferenceMethod(obj))
                    {
                        continue;
                    }
                    SelectionGizmo.ReferenceVariable.SetValueMethod(obj);
                    SelectionGizmo.UpdateSelectionPanel();
                    break;
                }
            }
            return;
        }

        if (Input.touchCount == 1 && _draggedObject != null)
        {
            // The prefab panel starts at Size times the screen width. For example, with Size 0.8
            // on a 1000-pixel screen, x below 800 counts as the world and the world camera
            // projects the finger.
            _dragValid = Input.touches[0].position.x < PrefabSpace.Size * Screen.width;
            Camera cam = _dragValid ? WorldCamera : PrefabSpace.PrefabCamera;
            float zOffset = 0;
            // When a spline is selected, the dropped object is placed 0.05 nearer the camera than
            // that spline, so it shows in front. If several splines are selected, the last one
            // enumerated sets the offset.
            if (SelectionGizmo.GetSelection().Count > 0)
            {
                foreach (Transform t in SelectionGizmo.GetSelection())
                {
                    if (t.GetComponent<SFSpline>())
                    {
                        zOffset = t.position.z - 0.05f;
                    }
                }
            }
            // The depth argument is the distance from the camera to the plane z = zOffset, so the
            // object lands on that plane under the finger.
            _draggedObject.transform.position = cam.ScreenToWorldPoint(
                new Vector3(Input.touches[0].position.x, Input.touches[0].position.y, zOffset - cam.transform.position.z));
        }

        if (Input.touchCount != 1)
        {
            _pressed = false;
            _lastPressTime = -1;
        }
        
        if (Input.touchCount == 0)
        {
            _touchState = SFTouchState.Idle;
            _affectedCamera = null;

            // On release, an object dropped over the prefab panel is destroyed. One dropped over
            // the world joins the scene, marks the level modified and becomes the only selection.
            if (_draggedObject != null)
            {
                if(!_dragValid)
                {
                    Destroy(_draggedObject);
                }
                else
                {
                    SFGooGlobals.Modified = true;
                    _sceneObjects.Add(_draggedObject);

                    ObjectToggleButton.isOn = false;
                    SelectionGizmo.ClearSelection();
                    SelectionGizmo.AddToSelection(_draggedObject.transform);
                }
                _dragValid = false;
                _draggedObject = null;
                PrefabSpace.NotifyDragEnded();
            }
        }
        else if (Input.touchCount == 1 && !FingerPainter.transform.parent.gameObject.activeSelf)
        {
            Vector2 pos = Input.touches[0].position;

            // The first single-touch frame records a time; _pressed turns true once the touch has
            // lasted over 0.1 s.
            if (!_pressed && _lastPressTime < 0)
            {
                _lastPressTime = Time.realtimeSinceStartup;
            }
            if (!_pressed && Time.realtimeSinceStartup - _lastPressTime > 0.1f)
            {
                _pressed = true;
            }

            // A new touch hides any earlier play-from-here button and restarts the long-press
            // clock.
            if (Input.touches[0].phase == TouchPhase.Began)
            {
                _touchStartTime = Time.realtimeSinceStartup;
                PlayFromHereButton.gameObject.SetActive(false);
                _touchStartPos = pos;
            }
            
            // Long press: held over 0.4 s, the button not already shown, the gizmo not pressed,
            // and the finger moved under 10 pixels, with no rect edit and no scaling in progress.
            // The button then appears 40 pixels right of the finger. The early return skips tap
            // handling, and the active button stops the test from firing again.
            if (Time.realtimeSinceStartup - _touchStartTime > 0.4f && !PlayFromHereButton.gameObject.activeSelf &&
                !SelectionGizmo.IsPressed())
            {
                if (((pos-_touchStartPos).magnitude < 10) && !RectGizmo.CanEdit && SelectionGizmo.ScaleGizmo.ScaledTransform == null)
                {
                    _playFromHerePos = ScreenToWorld(pos);
                    PlayFromHereButton.gameObject.SetActive(true);
                    PlayFromHereButton.transform.position = Input.touches[0].position + new Vector2(40, 0);
                    return;
                }
            }

            if (Input.touches[0].phase == TouchPhase.Ended)
            {
                // A release within 0.2 s of touch start counts as a tap and reselects.
                if (Time.realtimeSinceStartup - _touchStartTime < 0.2f)
                {
                    GameObject selectedObj = null;
                    // Among hit objects, the one with the smallest LastSelectionTime wins and is
                    // stamped with the current time, so repeated taps cycle through overlapping
                    // objects. Example: A stamped 5.0 and B stamped 7.0 overlap; the first tap
                    // picks A and stamps it, say, 9.0, and the next tap picks B.
                    float lastSelection = 1e6f;
                    foreach (GameObject obj in _sceneObjects)
                    {
                        SFEditorObject eo = obj.GetComponentInChildren<SFEditorObject>();
                        if (eo == null)
                        {
                            continue;
                        }
                        if (!CheckObjectPoint(obj, pos, WorldCamera))
                        {
                            continue;
                        }
                        if (eo.LastSelectionTime < lastSelection)
                        {
                            lastSelection = eo.LastSelectionTime;
                            selectedObj = obj;
                        }
                    }
                    // A tap that hits nothing still clears the selection.
                    ObjectToggleButton.isOn = false;
                    SelectionGizmo.ClearSelection();
                    
                    if (selectedObj != null)
                    {
                        selectedObj.GetComponent<SFEditorObject>().LastSelectionTime = Time.realtimeSinceStartup;
                        SelectionGizmo.AddToSelection(selectedObj.transform);
                        ObjectToggleButton.isOn = false;
                    }
                }
            }
        } 
        // pan and zoom
        else if (Input.touchCount == 2)
        {
            if (_affectedCamera == null)
            {
                // A gesture starting over the panel moves the prefab camera, but only when a
                // category is open. Otherwise the frame is ignored and the camera is chosen again
                // next frame.
                if (Input.touches[0].position.x > Screen.width*PrefabSpace.Size)
                {
                    if (PrefabSpace.ActiveCategory == null)
                    {
                        return;
                    }
                    _affectedCamera = PrefabSpace.PrefabCamera;
                }
                else
                {
                    _affectedCamera = WorldCamera;
                }
            }


            Vector2 touch1Pos = Input.touches[0].position;
            Vector2 touch2Pos = Input.touches[1].position;

            var touchDelta = touch2Pos - touch1Pos;
            // Zoom follows finger spread. For example, spreading from 200 to 400 pixels changes
            // magnitude from 10 to 20, so the camera's z rises by 10, moving it nearer the z = 0
            // plane. z is clamped to the range -240 to -10.
            float magnitude = touchDelta.magnitude / 20;

            if (_touchState != SFTouchState.PanAndZoom)
            {
                _touchStartMagnitude = magnitude;
                _touchState = SFTouchState.PanAndZoom;

                _touchStart = Input.touches[0].position;
                _touchStartCameraPos = _affectedCamera.transform.position;
            }
            else
            {
                // Both touch points are projected with the camera's current position, and the
                // camera is placed opposite the finger's movement from its start position, so the
                // content appears to follow the finger.
                var oldWorldTouchPos = ScreenToWorld(_touchStart, _affectedCamera);
                var newWorldTouchPos = ScreenToWorld(Input.touches[0].position, _affectedCamera);

                var delta = newWorldTouchPos - oldWorldTouchPos;
                var deltaZoom = magnitude - _touchStartMagnitude;
                float newZ = Mathf.Clamp(_touchStartCameraPos.z + deltaZoom, -240, -10);

                _affectedCamera.transform.position = new Vector3(
                    _touchStartCameraPos.x - delta.x,
                    _touchStartCameraPos.y - delta.y,
                    newZ);
            }
        }
    }

    /// <summary>
    /// Painting collapses the prefab panel, remembering the previous state, and hides the gizmo and
    /// editor UI. Deactivating restores the saved state.
    /// </summary>
    void ActivateFingerPainter(bool activate)
    {
        if (activate)
        {
            _oldExpandState = _expandState;
            SetExpandState(0);
        }
        else
        {
            SetExpandState(_oldExpandState);
        }
        FingerPainter.transform.parent.gameObject.SetActive(activate);
        SelectionGizmo.gameObject.SetActive(!activate);
        EditorCanvas.gameObject.SetActive(!activate);
    }

    /// <summary>
    /// frac is the share of screen width given to the world view, and the prefab camera's viewport
    /// takes the rest. For example, state 1 gives a viewport starting at x 0.8 with width 0.2. Any
    /// state other than 0 or 1 gives 0.5. State 0 leaves zero width and hides the panel.
    /// </summary>
    void SetExpandState(int state)
    {
        _expandState = state;
        float frac = 0.9f;
        if (_expandState == 0)
        {
            frac = 1.0f;
        }
        else if (_expandState == 1)
        {
            frac = 0.8f;
        }
        else
        {
            frac = 0.5f;
        }
        PrefabSpace.PrefabCamera.rect = new Rect(frac, 0, 1 - frac, 1);
        PrefabSpace.Size = frac;
        PrefabSpace.SetVisible(frac != 1.0f);
    }

    void SetPrefabSpaceEnabled(bool enabled)
    {
        PrefabSpace.gameObject.SetActive(enabled);
    }

    /// <summary>
    /// Ignores SFGooStart objects under an SFPrefabCategory. If several remain, the last one found
    /// is moved. Without a start, the button stays visible and nothing happens.
    /// </summary>
    public void OnPlayFromHereButtonClicked()
    {
        SFGooStart start = null;
        SFGooStart[] starts = FindObjectsOfType<SFGooStart>();
        foreach (SFGooStart st in starts)
        {
            if (st.GetComponentInParent<SFPrefabCategory>() != null)
            {
                continue;
            }
            start = st;
        }
        if (start == null)
        {
            return;
        }

        SFGooGlobals.Modified = true;
        start.transform.position = _playFromHerePos;
        PlayFromHereButton.gameObject.SetActive(false);
    }
    
    public void OnPlayButtonClicked()
    {
        SFScreenFader.GetInstance().FadeOut(0.4f, 
            () => PlayGame());
    }

    public void OnStopButtonClicked()
    {
        StopGame();
    }

    /// <summary>
    /// Repeated calls while playing are ignored.
    /// </summary>
    public void PlayGame(bool fromLobby = false, bool usePlayFromHerePos = false)
    {
        if (_isPlaying)
        {
            return;
        }

        SelectionGizmo.ClearSelection();

        // Movers record their initial world matrix before the snapshot, so the saved state matches
        // their pre-play placement.
        SFMover[] movers = FindObjectsOfType<SFMover>();
        foreach (SFMover mv in movers)
        {
            mv.SnapInitialWorldMatrix();
        }
        // This snapshot is what StopGame reloads with object reuse to restore the edit state after
        // play.
        SaveScene("play.goo");
        GameObject gooGame = Instantiate(GooGamePrefab);

        Time.timeScale = 1;
        SFScreenFader.GetInstance().FadeIn(0.8f);

        EditorMusic.Play(EditorLevelInfo.Music);

        FromLobby = fromLobby;
        _isPlaying = true;
        EditorCanvas.gameObject.SetActive(false);
        SetPrefabSpaceEnabled(false);

        SFGooStart start = FindObjectOfType<SFGooStart>();

        // turn off the selection gizmo
        SelectionGizmo.gameObject.SetActive(false);

        // The panel is collapsed for play, and StopGame restores the saved state.
        _oldExpandState = _expandState;
        SetExpandState(0);

        SelectionPanel.gameObject.SetActive(false);

        WorldCamera.gameObject.SetActive(false);

        // Placing the goo at the start is skipped when the last checkpoint belongs to this loaded
        // level. It is also skipped when no start exists.
        if (start != null && SFCheckPoint.GetLastCheckPointLevelId() != Application.loadedLevel)
        {
            // Deferred by a short timer: it looks up the start and the goo, and a camera inside
            // the spawned game prefab, and places the goo.
            SFTimerManager.GetInstance().AddTimer(0.01f, () =>
            {
                SFGooStart st = FindObjectOfType<SFGooStart>();
                SFGoo goo = FindObjectOfType<SFGoo>();
                // position level at start position
                Vector3 offset = goo.GetAveragePos() - goo.transform.position;
                Vector3 pos = usePlayFromHerePos ? _playFromHerePos : st.transform.position;
                goo.transform.position = pos - offset;
                PrefabSpace.UpdateSortingOrder(goo.gameObject);
                
                SFCamera cam = gooGame.GetComponentInChildren<SFCamera>();
                cam.ResetPosition();
            });
        }

        // Renderers of HideInGame objects are turned off, except MeshRenderers without a TextMesh
        // and particle renderers. DeserializeObject turns the same set back on for reused objects.
        SFEditorObject[] objs = FindObjectsOfType<SFEditorObject>();
        foreach (SFEditorObject obj in objs)
        {
            if (obj.HideInGame)
            {
                Renderer[] rs = obj.GetComponentsInChildren<Renderer>();
                foreach (Renderer r in rs)
                {
                    if (r is MeshRenderer && r.gameObject.GetComponent<TextMesh>() == null)
                    {
                        continue;
                    }
                    if (r.gameObject.GetComponent<ParticleSystem>() != null)
                    {
                        continue;
                    }
                    r.enabled = false;
                }
            }
        }
        InGameUi.SetActive(!FromLobby);
    }

    /// <summary>
    /// Does nothing unless playing.
    /// </summary>
    public void StopGame(bool clearCheckpoints=true)
    {
        if (!_isPlaying)
        {
            return;
        }

        SFLevelTitle title = FindObjectOfType<SFLevelTitle>();
        if (title != null)
        {
            Destroy(title.gameObject);
        }

        EditorMusic.Stop();
        InGameUi.SetActive(false);

        EditorCanvas.gameObject.SetActive(true);

        SFGoo goo = FindObjectOfType<SFGoo>();
        // Destroys the root that holds the goo, which removes the spawned game.
        Destroy(goo.transform.parent.gameObject);

        _isPlaying = false;
        Time.timeScale = 0;

        // turn on the selection gizmo
        SelectionGizmo.gameObject.SetActive(true);
        SetExpandState(_oldExpandState);
        SetPrefabSpaceEnabled(true);
        // Reloads the pre-play snapshot. Reused objects get their saved transforms back, and
        // objects that change during play are rebuilt fresh.
        LoadScene("play.goo", true);

        // When play began from the lobby, stopping returns there and deactivates the editor.
        if (FromLobby)
        {
            EditorLobby.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }

        _playFromHerePos = Vector3.zero;

        WorldCamera.gameObject.SetActive(true);

        // A screenshot taken since the last stop becomes the level thumbnail only now.
        if (_thumbnailData != null)
        {
            EditorLevelInfo.ThumbnailData = _thumbnailData;
            _thumbnailData = null;
        }

        // By default, stopping also forgets checkpoints and resets the death count.
        if (clearCheckpoints)
        {
            SFCheckPoint.ClearCheckPoints();
            SFGooGlobals.DeathCount = 0;
        }
    }

    public void OnThumbnailButtonClicked()
    {
        TakeScreenshot();
        SFGooGlobals.Modified = true;
    }

    /// <summary>
    /// Renders the main camera into an offscreen texture of the thumbnail size and reads the pixels
    /// back. It resets the active render target and the camera target to null, encodes JPEG, and
    /// frees both temporary objects.
    /// </summary>
    public void TakeScreenshot()
    {
        int width = EditorLevelInfo.ThumbnailWidth;
        int height = EditorLevelInfo.ThumbnailHeight;
        RenderTexture renderTexture = new RenderTexture(
            width, height, 24);

        Camera.main.targetTexture = renderTexture;
        Camera.main.Render();
        Texture2D texture = new Texture2D(width, height, TextureFormat.RGB24, false); 
        
        RenderTexture.active = renderTexture;

        texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);

        RenderTexture.active = null;
        Camera.main.targetTexture = null;
        Destroy(renderTexture);
        
        _thumbnailData = texture.EncodeToJPG();
        Destroy(texture);
    }

    /// <summary>
    /// Uses a depth of -camera.z. For a camera at z -50 looking along +z, that is 50, which puts
    /// the result on the z = 0 plane where editor content is placed.
    /// </summary>
    public static Vector3 ScreenToWorld(Vector2 screenPos, Camera cam=null)
    {
        Camera c = cam;
        if (c == null)
        {
            c = Camera.main;
        }
        return c.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y,
                                                 -c.transform.position.z));
    }

    /// <summary>
    /// Projects the screen point onto the object's own z plane, so the hit test works with a
    /// perspective camera at any depth. A null object returns false.
    /// </summary>
    public static bool CheckObjectPoint(GameObject gameObject,
                                        Vector2 screenPos, Camera cam = null)
    {
        if (cam == null)
        {
            cam = Camera.main;
        }
        if (gameObject == null)
        {
            return false;
        }
        Vector3 p = cam.ScreenToWorldPoint(new Vector3(
                  screenPos.x, screenPos.y,
                  gameObject.transform.position.z - cam.transform.position.z));
        return CheckObjectPoint(gameObject, p);
    }

    /// <summary>
    /// A null object never hits.
    /// </summary>
    public static bool CheckObjectPoint(GameObject gameObject, Vector3 worldPos)
    {
        if (gameObject == null)
        {
            return false;
        }
        SFEditorGroup parentGroup = null;
        // Walks every ancestor and keeps the outermost SFEditorGroup. Since the chain starts at
        // the parent, any object inside a group cannot be hit unless group selection is toggled
        // on.
        for (Transform parent = gameObject.transform.parent;
            parent != null; parent = parent.transform.parent)
        {
            SFEditorGroup g = parent.GetComponent<SFEditorGroup>();
            if (g != null)
            {
                parentGroup = g;
            }
        }
        if (parentGroup != null && parentGroup.gameObject != gameObject && 
            !_groupSelectionToggled)
        {
            return false;
        }

        // Splines are tested against their polygon collider, which is enabled just for the
        // OverlapPoint call and then restored to its previous state. This 2D test ignores the z of
        // worldPos.
        if (gameObject.GetComponent<SFSpline>() != null)
        {
            PolygonCollider2D col = gameObject.GetComponent<PolygonCollider2D>();
            bool oldEnabled = col.enabled;
            col.enabled = true;
            bool ret = col.OverlapPoint(worldPos);
            col.enabled = oldEnabled;
            return ret;
        }
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

        SFEditorObject edObj = gameObject.GetComponent<SFEditorObject>();
        // Other objects hit when any child renderer's 3D bounds contain the point, so the point's
        // z must lie within those bounds.
        foreach(Renderer rend in renderers)
        {
            // Sprites whose material has _DestBlendMode equal to 1 are skipped when the object's
            // IgnoreAdditive is set.
            if (rend is SpriteRenderer && rend.material.HasProperty("_DestBlendMode") &&
                rend.material.GetInt("_DestBlendMode") == 1 && edObj.IgnoreAdditive)
            {
                continue;
            }
            if (rend.bounds.Contains(worldPos))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Stores the object so CheckInput makes it follow the finger. After 0.4 s, an animator drives
    /// the panel viewport and Size with the values it supplies. When that value reaches 1, the
    /// panel is fully collapsed and the object toggle is switched off.
    /// </summary>
    void OnPrefabDragStarted(GameObject obj)
    {
        _draggedObject = obj;

        SFTimerManager.GetInstance().AddTimer(0.4f, () =>
            SFTimerManager.GetInstance().AddAnimator(0.5f, 1, 0.3f, (float val) =>
            {
                PrefabSpace.PrefabCamera.rect = new Rect(val, 0, 1 - val, 1);
                PrefabSpace.Size = val;
                if (val == 1)
                {
                    ObjectToggleButton.isOn = false;
                }
            }));
    }

    public void OnCreateShape()
    {
        ActivateFingerPainter(true);
        // The painter starts centred on the main camera's x and y, at z 0.
        FingerPainter.transform.position = 
            new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0);
    }

    /// <summary>
    /// Uses the last spline in the selection and returns if none is selected. The original stays
    /// hidden while it is edited.
    /// </summary>
    public void OnEditShape()
    {
        SFSpline spline = null;
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            spline = t.GetComponent<SFSpline>();
        }
        if (spline == null)
        {
            return;
        }

        _editedShape = spline;
        _editedShape.gameObject.SetActive(false);
        Vector3 center = spline.GetComponent<MeshRenderer>().bounds.center;
        FingerPainter.transform.position = new Vector3(
            center.x, center.y, 0);
        ActivateFingerPainter(true);
        // Rasterizing is deferred 0.05 s, after the painter has been activated.
        SFTimerManager.GetInstance().AddTimer(0.05f, () => 
                                              FingerPainter.Rasterize(spline));
    }

    /// <summary>
    /// Turns the painted outline into points and either makes a new spline or reshapes the one
    /// being edited. It then closes the painter and updates sorting order.
    /// </summary>
    public void OnAcceptShape()
    {
        SFGooGlobals.Modified = true;

        List<SFSplineRenderPoint> points = FingerPainter.Polygonize();
        GameObject sceneObj = null;

        if (_editedShape == null)
        {
            sceneObj = FingerPainter.CreateSplineObject(points);

            SFSpline spline = sceneObj.GetComponent<SFSpline>();
            spline.CollectiblePrefab = CollectiblePrefab;
            _sceneObjects.Add(sceneObj);

            SelectionGizmo.ClearSelection();
            SelectionGizmo.AddToSelection(sceneObj.transform);

            // The selection panel refresh waits a short timer, after the new object has settled.
            SFTimerManager.GetInstance().AddTimer(0.01f, () =>
            {
                SelectionGizmo.UpdateSelectionPanel();
            });
        }
        else // editing shape
        {
            sceneObj = _editedShape.gameObject;

            _editedShape.gameObject.SetActive(true);
            List<SFSplineRenderPoint> oldRenderPoints = _editedShape.RenderPoints;
            SFSplinePoint[] oldPoints = _editedShape.Points;
            // Old points, render points and world matrix are kept so TransferStyle can carry edge
            // styles from the old outline onto the new one.
            Matrix4x4 oldMatrix = _editedShape.transform.localToWorldMatrix;

            SFEditorGroup group = sceneObj.GetComponent<SFEditorGroup>();
            // Group members' world matrices are saved so members can be put back in place after
            // the shape's transform is reset.
            List<Matrix4x4> oldMatrices = new List<Matrix4x4>();
            if (group != null)
            {
                foreach (Transform mem in group.Members)
                {
                    oldMatrices.Add(mem.transform.localToWorldMatrix);
                }
            }
            
            // The first build produces new points and render points for TransferStyle to work on.
            // The second build, after the transfer, rebuilds the mesh from the same outline.
            _editedShape.BuildMesh(points);

            _editedShape.transform.position = new Vector3(
                FingerPainter.transform.position.x,
                FingerPainter.transform.position.y,
                _editedShape.transform.position.z);
            _editedShape.transform.rotation = Quaternion.identity;
            Matrix4x4 newMatrix = _editedShape.transform.localToWorldMatrix;

            FingerPainter.TransferStyle(oldRenderPoints,
                                          oldPoints,
                                          oldMatrix,
                                          _editedShape.RenderPoints,
                                          _editedShape.Points,
                                          newMatrix);
            _editedShape.BuildMesh(points);
            if (group != null)
            {
                int count = 0;
                // Members are matched by enumeration order with the saved matrices. Position comes
                // from column 3; rotation is rebuilt from the z axis (forward) and the y axis
                // (up). Scale is not restored.
                foreach (Transform mem in group.Members)
                {
                    Matrix4x4 oldMemberMatrix = oldMatrices[count++];
                    mem.transform.position = oldMemberMatrix.GetColumn(3);
                    mem.transform.rotation = Quaternion.LookRotation(
                        oldMemberMatrix.GetColumn(2), oldMemberMatrix.GetColumn(1));
                }
            }
            SelectionGizmo.UpdateGizmo();
            _editedShape = null;
        }

        FingerPainter.ClearShape();
        ActivateFingerPainter(false);

        PrefabSpace.UpdateSortingOrder(sceneObj);
    }

    public void OnDiscardShape()
    {
        // Discarding unhides the original shape, if one was being edited, and leaves it unchanged.
        FingerPainter.ClearShape();
        if (_editedShape != null)
        {
            _editedShape.gameObject.SetActive(true);
            _editedShape = null;
        }
        ActivateFingerPainter(false);
    }

    public void OnExpandButton()
    {
        // Cycles 0 → 1 → 2 → 0.
        int newState = _expandState + 1;
        if (newState > 2)
        {
            newState = 0;
        }
        SetExpandState(newState);
    }
    
    public void OnMoveDepth(float amount)
    {
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            // Each unit of amount moves the selection 0.05 toward the camera. For example, amount
            // 2 changes z by -0.1.
            t.transform.position = t.transform.position +
                new Vector3(0, 0, -amount * 0.05f);
            SFGooGlobals.Modified = true;

            PrefabSpace.UpdateSortingOrder(t.gameObject);
        }
        SelectionGizmo.UpdateGizmo();
        SelectionGizmo.UpdateDepthText();
    }

    /// <summary>
    /// Finds, among splines whose collider covers the selection's bounds centre, the one nearest
    /// the camera (smallest z), and places the selection 0.05 in front of it. The last selected
    /// object is excluded from the search. If no spline covers the centre, nothing moves.
    /// </summary>
    public void OnSnapToWallClicked()
    {
        Bounds b = SelectionGizmo.GetBounds();
        SFSpline[] splines = FindObjectsOfType<SFSpline>();

        float minZ = float.MaxValue;
        Transform selectedObj = null;
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            selectedObj = t;
        }

        foreach (SFSpline spline in splines)
        {
            if (spline.gameObject == selectedObj.gameObject)
            {
                continue;
            }
            if (!CheckObjectPoint(spline.gameObject, b.center))
            {
                continue;
            }
            if (spline.transform.position.z < minZ)
            {
                minZ = spline.transform.position.z;
            }
        }
        if (minZ < float.MaxValue)
        {
            foreach (Transform t in SelectionGizmo.GetSelection())
            {
                SFGooGlobals.Modified = true;
                t.position = new Vector3(t.position.x, t.position.y, minZ - 0.05f);

                PrefabSpace.UpdateSortingOrder(t.gameObject);
            }
            SelectionGizmo.UpdateGizmo();
            SelectionGizmo.UpdateDepthText();
        }
    }

    public void OnDepthClicked()
    {
        // Depth is shown as -z of the last selected transform. The dialog callback sets every
        // selected transform to z = -newDepth; entering 3 puts them at z -3.
        float depth = 0;
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            depth = -t.position.z;
        }
        SelectionGizmo.NumberDialog.OnValueChangedAction = (float newDepth) =>
        {
            foreach (Transform t in SelectionGizmo.GetSelection())
            {
                t.position = new Vector3(t.position.x, t.position.y, -newDepth);
                SFGooGlobals.Modified = true;
                
                PrefabSpace.UpdateSortingOrder(t.gameObject);
            }
            SelectionGizmo.UpdateGizmo();
            SelectionGizmo.UpdateDepthText();
        };
        SelectionGizmo.NumberDialog.Show(depth);
    }

    /// <summary>
    /// Only the last transform the selection enumerates is deleted.
    /// </summary>
    public void OnDeleteSelection()
    {
        Transform t = null;
        foreach (Transform tr in SelectionGizmo.GetSelection())
        {
            t = tr;
        }
        SelectionGizmo.ClearSelection();
        DeleteObject(t.gameObject);
    }

    /// <summary>
    /// Group members are deleted first, recursively. Each object is removed from _sceneObjects and
    /// destroyed, and the level is marked modified.
    /// </summary>
    void DeleteObject(GameObject go)
    {
        SFEditorGroup group = go.GetComponent<SFEditorGroup>();
        if (group != null)
        {
            foreach (Transform t in group.Members)
            {
                DeleteObject(t.gameObject);
            }
        }

        SFGooGlobals.Modified = true;
        _sceneObjects.Remove(go);
        Destroy(go);
    }

    /// <summary>
    /// Applies the chosen fill material to each selected spline and rebuilds its mesh. It then sets
    /// _Color on the renderer's material; reading .material gives that renderer its own material
    /// instance.
    /// </summary>
    public void OnMaterialSelected(int index)
    {
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            SFSpline s = t.GetComponent<SFSpline>();
            if (s == null)
            {
                continue;
            }
            s.FillMaterial = MaterialSelector.Materials[index];
            s.BuildMesh(s.RenderPoints);

            MeshRenderer mr = s.GetComponent<MeshRenderer>();
            if (mr != null)
            {
                mr.material.SetColor("_Color", new Color(1, 0, 1, 1));
            }
        }
        SelectionGizmo.UpdateSelectedMaterial();
    }
        
    public void OnLobbyButtonClicked()
    {
        // With no unsaved changes the editor exits at once. Otherwise the message box callback
        // handles the choice: button 2 cancels, button 0 saves then exits, and any other button
        // exits without saving.
        if (!SFGooGlobals.Modified)
        {
            ExitToLobby();
        }
        else
        {
            SFEditorMessageBox box = FindObjectOfType<SFEditorMessageBox>();
            box.ShowMessage("Do you want to save changes in " + 
                            EditorLevelInfo.Name + "?", null, false,
                (int button) =>
                {
                    if (button == 2)
                    {
                        return;
                    }
                    if (button == 0)
                    {
                        OnSave();
                    }
                    ExitToLobby();
                });
        }
    }

    private void ExitToLobby()
    {
        SFScreenFader.GetInstance().FadeOut(0.4f, () =>
        {
            gameObject.SetActive(false);
            EditorLobby.gameObject.SetActive(true);
            EditorLobby.RefreshSelectedLevel();
            SFScreenFader.GetInstance().FadeIn(0.5f);
        });
    }

    /// <summary>
    /// Turning the toggle on clears the selection and opens the panel to half width. Turning it off
    /// collapses the panel. The toggle toolbar shows only while the toggle is off.
    /// </summary>
    public void OnObjectToggleButton(bool val)
    {
        if (val)
        {
            SelectionGizmo.ClearSelection();
        }
        SetExpandState(val ? 2 : 0);
        ToggleToolBar.gameObject.SetActive(!val);
    }

    /// <summary>
    /// Clones the last selected object's SFEditorObject owner.
    /// </summary>
    public void OnCloneSelection()
    {
        GameObject obj = null;
        foreach (Transform t in SelectionGizmo.GetSelection())
        {
            obj = t.GetComponent<SFEditorObject>().gameObject;
        }
        if (obj == null)
        {
            return;
        }
        CloneObject(obj);
    }

    /// <summary>
    /// Copies an object by writing it in the save format to memory and reading it back. Version
    /// 100000 passes every version check, so all fields are read. Group members are cloned
    /// recursively and added to the new group. Each clone joins _sceneObjects at the original's
    /// transform.
    /// </summary>
    GameObject CloneObject(GameObject obj)
    {
        MemoryStream ms = new MemoryStream(1000);
        BinaryWriter writer = new BinaryWriter(ms);
        SerializeObject(writer, obj);
        writer.Close();

        BinaryReader reader = new BinaryReader(new MemoryStream(ms.GetBuffer()));
        GameObject ret = DeserializeObject(reader, 100000);
        SFEditorGroup group = obj.GetComponent<SFEditorGroup>();
        if (group != null)
        {
            SFEditorGroup retGroup = ret.GetComponent<SFEditorGroup>();
            foreach (Transform t in group.Members)
            {
                retGroup.AddMember(CloneObject(t.gameObject).transform);
            }
        }

        _sceneObjects.Add(ret);
        PrefabSpace.UpdateSortingOrder(ret);
        SFGooGlobals.Modified = true;

        return ret;
    }

    /// <summary>
    /// Outline editing covers the last selected spline, or every spline in the scene when none is
    /// selected. The editor UI is hidden while the painter runs; Update routes input to the painter
    /// first.
    /// </summary>
    public void OnEditOutlines()
    {
        SFSpline spline = null;
        foreach(Transform t in SelectionGizmo.GetSelection())
        {
            spline = t.GetComponent<SFSpline>();
        }
        SelectionGizmo.ClearSelection();

        OutlinePainter.Splines.Clear();

        if (spline != null)
        {
            OutlinePainter.Splines.Add(spline);
        }
        else
        {
            OutlinePainter.Splines.AddRange(FindObjectsOfType<SFSpline>());
        }
        OutlinePainter.gameObject.SetActive(true);
        EditorCanvas.gameObject.SetActive(false);
    }

    public void OnExitOutlines()
    {
        OutlinePainter.gameObject.SetActive(false);
        EditorCanvas.gameObject.SetActive(true);
    }

    public void OnOrbsButtonClicked()
    {
        OrbsPainter.gameObject.SetActive(true);
        EditorCanvas.gameObject.SetActive(false);
    }

    public void OnExitOrbsButtonClicked()
    {
        EditorCanvas.gameObject.SetActive(true);
        OrbsPainter.gameObject.SetActive(false);
    }

    public void OnExitAnimatorToolButtonClicked()
    {
        AnimatorTool.Exit();
        TopButtons.gameObject.SetActive(true);
        CreateToolbar.gameObject.SetActive(true);
    }

    public void OnEditGroupButtonClicked(SFEditorGroup group)
    {
        GroupEditor.SetGroup(group);

        GroupEditor.gameObject.SetActive(true);
        EditorCanvas.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reaching the end does nothing while the goo is dead.
    /// </summary>
    public void NotifyLevelFinished()
    {
        SFGoo goo = FindObjectOfType<SFGoo>();
        if (goo.IsDead())
        {
            return;
        }
        EndLevelDialog.Show(EditorLevelInfo);
    }

    /// <summary>
    /// StopGame may have switched to the lobby and deactivated the editor, so the editor is
    /// reactivated before PlayGame restarts with the same FromLobby value.
    /// </summary>
    public void OnEndLevelRetryButtonClicked()
    {
        SFScreenFader.GetInstance().FadeOut(0.4f, () =>
        {
            EndLevelDialog.Hide();
            StopGame();
            if (FromLobby)
            {
                EditorLobby.gameObject.SetActive(false);
                gameObject.SetActive(true);
            }
            PlayGame(FromLobby);
        });
    }

    /// <summary>
    /// If play began from the lobby, StopGame has already switched back to it.
    /// </summary>
    public void OnEndLevelExitButtonClicked()
    {
        SFScreenFader.GetInstance().FadeOut(0.4f, () =>
        {
            EndLevelDialog.Hide();
            StopGame();

            SFScreenFader.GetInstance().FadeIn(0.5f);
        });
    }

    /// <summary>
    /// Static, so it is shared by every editor instance and read by the static hit test.
    /// </summary>
    public void OnGroupSelectionToggled(bool val)
    {
        _groupSelectionToggled = val;
    }

    public void OnLoad()
    {
        LoadScene(EditorLevelInfo.GetFileName());
        SFGooGlobals.Modified = false;
    }

    public void OnSave()
    {
        SaveScene(EditorLevelInfo.GetFileName());
        SFGooGlobals.Modified = false;
    }

    /// <summary>
    /// Clears the scene, orbs and dynamic fog materials, then places a start marker at the camera's
    /// x and y, at z 0.
    /// </summary>
    public void OnNew()
    {
        SFGooGlobals.Modified = false;
        SelectionGizmo.ClearSelection();
        foreach (GameObject obj in _sceneObjects)
        {
            Destroy(obj);
        }
        OrbsPainter.Clear();
        _sceneObjects.Clear();
        SFFogSettings.ClearDynamicMaterials();

        // add the very first object, which is the start coordinates
        var pos = WorldCamera.transform.position;
        SFGooStart gooStart = (SFGooStart)Instantiate(PrefabSpace.GooStart,
                                new Vector3(pos.x, pos.y, 0), Quaternion.identity);
        // The name is set to the prefab's name so a later load can find the prefab by name;
        // Instantiate would otherwise add a "(Clone)" suffix.
        gooStart.gameObject.name = PrefabSpace.GooStart.name;
        _sceneObjects.Add(gooStart.gameObject);
    }

    /// <summary>
    /// Writes to persistentDataPath/fileName. FileMode.Create overwrites an existing file. The
    /// level info comes first, then the scene.
    /// </summary>
    void SaveScene(string fileName)
    {
        string filePath = Application.persistentDataPath + "/" + fileName;
        SFDebug.Log("saving to file " + filePath);
        Stream stream = File.Open(filePath, FileMode.Create);
        BinaryWriter writer = new BinaryWriter(stream);

        // save the level info and thumbnail
        EditorLevelInfo.Serialize(writer, -1);
        SerializeScene(writer);
        stream.Close();
    }

    /// <summary>
    /// When reuseObjects is true, current objects are kept in _reusedObjects for DeserializeObject
    /// instead of being destroyed. _sceneObjects is emptied either way and refilled in file order.
    /// </summary>
    public void LoadScene(string fileName, bool reuseObjects=false)
    {
        Stream stream = File.Open(Application.persistentDataPath + "/" + fileName,
                                  FileMode.Open);
        if (stream == null)
        {
            return;
        }
        SelectionGizmo.ClearSelection();
        if (!reuseObjects)
        {
            foreach (GameObject obj in _sceneObjects)
            {
                Destroy(obj);
            }
        }
        else
        {
            _reusedObjects = new List<GameObject>();
            _reusedObjects.AddRange(_sceneObjects);
        }
        _sceneObjects.Clear();
        OrbsPainter.Clear();
        SFFogSettings.ClearDynamicMaterials();
        BinaryReader reader = new BinaryReader(stream);

        // read the level info and thumbnail
        int versionNumber = EditorLevelInfo.Deserialize(reader);

        // we can't load the scene from the same FileStream so
        // read it into memory first.
        int sceneDataLength = (int)(stream.Length-stream.Position);
        byte[] sceneData = new byte[sceneDataLength];
        stream.Read(sceneData, 0, sceneDataLength);
        stream.Close();
        
        reader = new BinaryReader(new MemoryStream(sceneData));
        DeserializeScene(reader, versionNumber, reuseObjects);
        SFGooGlobals.CurrentLevelName = EditorLevelInfo.Name;
    }

    /// <summary>
    /// Layout: object count and objects, then orb count with x,y for each orb, then free-orb count
    /// with x,y for each. Orb z is not stored.
    /// </summary>
    void SerializeScene(BinaryWriter writer)
    {
        writer.Write(_sceneObjects.Count);
        foreach (GameObject obj in _sceneObjects)
        {
            SerializeObject(writer, obj);
        }
        Dictionary<int, SFCollectible> orbs = OrbsPainter.Orbs;
        writer.Write(orbs.Count);
        foreach (SFCollectible orb in orbs.Values)
        {
            writer.Write(orb.transform.position.x);
            writer.Write(orb.transform.position.y);
        }

        List<SFCollectible> freeOrbs = OrbsPainter.FreeOrbs;
        writer.Write(freeOrbs.Count);
        foreach (SFCollectible freeOrb in freeOrbs)
        {
            writer.Write(freeOrb.transform.position.x);
            writer.Write(freeOrb.transform.position.y);
        }
    }

    /// <summary>
    /// Write order: name, position, rotation (x,y,z,w), scale, spline flag and spline data. If an
    /// SFEditorObject is present, then components, variables, mover data and group members.
    /// DeserializeObject reads in the same order.
    /// </summary>
    void SerializeObject(BinaryWriter writer, GameObject obj)
    {
        writer.Write(obj.name);
        writer.Write(obj.transform.position.x);
        writer.Write(obj.transform.position.y);
        writer.Write(obj.transform.position.z);
        writer.Write(obj.transform.rotation.x);
        writer.Write(obj.transform.rotation.y);
        writer.Write(obj.transform.rotation.z);
        writer.Write(obj.transform.rotation.w);

        // Detaching first makes localScale equal the world scale; a child with local scale 2 under
        // a parent scaled 3 writes 6. The parent is then restored.
        Transform parent = obj.transform.parent;
        obj.transform.SetParent(null);
        writer.Write(obj.transform.localScale.x);
        writer.Write(obj.transform.localScale.y);
        writer.Write(obj.transform.localScale.z);
        obj.transform.SetParent(parent);

        SFSpline spline = obj.GetComponent<SFSpline>();
        int isSpline = spline == null ? 0 : 1;
        writer.Write(isSpline);
        if (spline != null)
        {
            writer.Write(spline.FillUScale);
            writer.Write(spline.FillVScale);
            // A material missing from the selector's list is saved as index 0.
            int index = Array.IndexOf(MaterialSelector.Materials, spline.FillMaterial);
            if (index == -1)
            {
                index = 0;
            }
            writer.Write(index);
            writer.Write(spline.RenderPoints.Count);
            // Each render point stores its position, normal and the styles of the spline point it
            // came from (pt.Segment). Loading gives every render point its own spline point.
            foreach (SFSplineRenderPoint pt in spline.RenderPoints)
            {
                writer.Write(pt.Pos.x);
                writer.Write(pt.Pos.y);
                writer.Write(pt.Pos.z);
                writer.Write(pt.Normal.x);
                writer.Write(pt.Normal.y);
                writer.Write(pt.Normal.z);
                bool[] styles = spline.Points[pt.Segment].Styles;
                writer.Write(styles.Length);
                foreach (bool st in styles)
                {
                    writer.Write(st);
                }
            }
        }

        SFEditorObject eo = obj.GetComponent<SFEditorObject>();
        if (eo != null)
        {
            writer.Write(eo.Components.Count);
            foreach (string comp in eo.Components)
            {
                writer.Write(comp);
            }
            writer.Write(eo.EditorVariables.Count);
            // Each variable is written as name, then type as an int, then a value whose layout
            // depends on the type.
            foreach (SFEditorVariable var in eo.EditorVariables)
            {
                writer.Write(var.Name);
                writer.Write((int)var.Type);
                object val = var.GetValueMethod();
                if (var.Type == SFEditorVariableType.Bool)
                {
                    writer.Write((bool)val);
                }
                else if (var.Type == SFEditorVariableType.Float)
                {
                    writer.Write((float)val);
                }
                else if (var.Type == SFEditorVariableType.Color)
                {
                    Color col = (Color)val;
                    writer.Write(col.r);
                    writer.Write(col.g);
                    writer.Write(col.b);
                    writer.Write(col.a);
                }
                else if (var.Type == SFEditorVariableType.Reference)
                {
                    // References are saved as indexes into _sceneObjects, or -1 when null. An
                    // object not in the list also gives -1, because IndexOf returns that.
                    if (val == null)
                    {
                        writer.Write(-1);
                        continue;
                    }
                    int index = _sceneObjects.IndexOf((GameObject)val);
                    writer.Write(index);
                }
                else if (var.Type == SFEditorVariableType.String)
                {
                    writer.Write((string)val);
                }
                else if (var.Type == SFEditorVariableType.Rectangle)
                {
                    Rect r = (Rect)val;
                    writer.Write(r.min.x);
                    writer.Write(r.min.y);
                    writer.Write(r.width);
                    writer.Write(r.height);
                }
            }

            SFMover mover = obj.GetComponent<SFMover>();
            // The mover's point count is always written. Points and the four mover settings follow
            // only when the count is above zero.
            int len = mover == null ? 0 : mover.Points.Length;
            writer.Write(len);
            if (len > 0)
            {
                foreach (SFMoverPoint pt in mover.Points)
                {
                    writer.Write(pt.Pos.x);
                    writer.Write(pt.Pos.y);
                    writer.Write(pt.Pos.z);
                    writer.Write(pt.WaitTime);
                }
                writer.Write(mover.MovesForward);
                writer.Write(mover.AutoPlay);
                writer.Write(mover.Velocity);
                writer.Write(mover.Looping);
            }

            // now serialize the group
            SFEditorGroup group = obj.GetComponent<SFEditorGroup>();
            if (group != null)
            {
                writer.Write(group.Members.Count);
                foreach (Transform mem in group.Members)
                {
                    int index = _sceneObjects.IndexOf(mem.gameObject);
                    writer.Write(index);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the scene in three passes: create objects in file order, resolve stored references,
    /// then link group members. Orbs and free orbs follow, read only in versions 3 and 6 onward.
    /// </summary>
    void DeserializeScene(BinaryReader reader, int version, bool reuseObjects)
    {
        _deserializationReferences.Clear();

        int count = reader.ReadInt32();
        for (int i = 0; i < count; ++i)
        {
            // With reuse, file index i selects the matching entry in _reusedObjects.
            var obj = DeserializeObject(reader, version, reuseObjects ? i : -1);
            _sceneObjects.Add(obj);
            if (obj != null && !reuseObjects)
            {
                PrefabSpace.UpdateSortingOrder(obj);
            }
        }
        foreach (KeyValuePair<SFEditorVariable, int> kvp in _deserializationReferences)
        {
            // -1 stands for a null reference and is left unset.
            if (kvp.Value == -1)
            {
                continue;
            }
            GameObject refObj = _sceneObjects[kvp.Value];
            kvp.Key.SetValueMethod(refObj);
        }
        for (int i = 0; i < count; ++i)
        {
            GameObject go = _sceneObjects[i];
            SFEditorGroup group = go.GetComponent<SFEditorGroup>();
            if (group == null)
            {
                continue;
            }
            // Member indexes saved by SerializeObject are resolved here, now that every index has
            // an object; -1 entries are skipped.
            foreach (int groupRef in group.TempRefs)
            {
                if (groupRef == -1)
                {
                    continue;
                }
                group.AddMember(_sceneObjects[groupRef].transform);
            }
        }

        // deserialize the orbs
        if (version >= 3)
        {
            int orbCount = reader.ReadInt32();
            for (int i = 0; i < orbCount; ++i)
            {
                float x = reader.ReadSingle();
                float y = reader.ReadSingle();
                OrbsPainter.AddOrb(x, y, true);
            }
        }

        // deserialize the free orbs
        if (version >= 6)
        {
            int freeOrbCount = reader.ReadInt32();
            for (int i = 0; i < freeOrbCount; ++i)
            {
                float x = reader.ReadSingle();
                float y = reader.ReadSingle();
                OrbsPainter.AddFreeOrb(x, y);
            }
        }
    }

    /// <summary>
    /// Reads one object in the order SerializeObject wrote it. Every field is read even when it is
    /// not applied, so the stream stays aligned for the next object. reuseIndex -1 means a new
    /// object is built; otherwise the existing object at that index is kept where allowed.
    /// </summary>
    GameObject DeserializeObject(BinaryReader reader, int version, int reuseIndex=-1)
    {
        string name = reader.ReadString();
        
        GameObject prefabObj = PrefabSpace.GetPrefabByName(name);

        Vector3 pos = new Vector3(
            reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());

        Quaternion rot = new Quaternion(reader.ReadSingle(), reader.ReadSingle(),
                                        reader.ReadSingle(), reader.ReadSingle());
        
        Vector3 scale = new Vector3(reader.ReadSingle(),
                                    reader.ReadSingle(), reader.ReadSingle());
        
        int isSpline = reader.ReadInt32();

        GameObject sceneObject = null;

        // Objects that change state during play (enemies, water, level end, checkpoints, orbs) are never
        // reused. They are destroyed and instantiated fresh so a stop restores their initial
        // state.
        if (reuseIndex != -1)
        {
            // A reused slot whose object has been destroyed compares equal to null here, so the
            // object is built fresh instead.
            sceneObject = _reusedObjects[reuseIndex];
            if (sceneObject == null)
            {
                reuseIndex = -1;
            }
            else if (sceneObject.GetComponent<SFEnemy>() != null ||
                     sceneObject.GetComponentInChildren<SFWater>() != null ||
                     sceneObject.GetComponent<SFLevelEnd>() != null ||
                     sceneObject.GetComponent<SFCheckPoint>() != null ||
                     sceneObject.GetComponent<SFCollectible>() != null)
            {
                reuseIndex = -1;
            }
            else
            {
                // A kept object is detached from its parent, so the saved world transform below is
                // applied directly. DeserializeScene re-links group membership afterwards.
                sceneObject.transform.SetParent(null);
            }

            if (reuseIndex == -1 && sceneObject != null)
            {
                Destroy(sceneObject);
            }
        }
        // Without a matching prefab, an empty GameObject is made. That is expected for splines,
        // which are built from file data, so only non-splines log an error.
        if (reuseIndex == -1)
        {
            if (prefabObj != null)
            {
                sceneObject = Instantiate(prefabObj);
            }
            else
            {
                sceneObject = new GameObject();
                if (isSpline == 0)
                {
                    SFDebug.LogError("failed to find prefab object " + name);
                }
            }
        }
        // The saved name replaces any "(Clone)" suffix, so saving again writes the same name.
        sceneObject.name = name;
        sceneObject.transform.position = pos;
        sceneObject.transform.rotation = rot;
        sceneObject.transform.localScale = scale;

        if (isSpline == 1)
        {
            // A spline created here gets its styles from the scene's SFSplineStyles and the
            // editor's collectible prefab.
            SFSpline splineComp = sceneObject.GetComponent<SFSpline>();
            if (splineComp == null)
            {
                splineComp = sceneObject.AddComponent<SFSpline>();
                splineComp.Styles = FindObjectOfType<SFSplineStyles>();
                splineComp.CollectiblePrefab = CollectiblePrefab;
            }
            
            splineComp.FillUScale = reader.ReadSingle();
            splineComp.FillVScale = reader.ReadSingle();
            splineComp.FillMaterial = MaterialSelector.Materials[reader.ReadInt32()];

            List<SFSplineRenderPoint> renderPoints = new List<SFSplineRenderPoint>();
            int numRenderPoints = reader.ReadInt32();
            // One spline point per render point, with Segment = i, so each render point's saved
            // styles are kept separately.
            splineComp.Points = new SFSplinePoint[numRenderPoints];
            for (int i = 0; i < numRenderPoints; ++i)
            {
                SFSplinePoint pt = new SFSplinePoint(Vector3.zero, Vector3.zero,
                                                     Vector3.zero, false);
                splineComp.Points[i] = pt;

                SFSplineRenderPoint rp = new SFSplineRenderPoint();
                rp.Segment = i;
                rp.Pos = new Vector3(
                    reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                rp.Normal = new Vector3(
                    reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
                renderPoints.Add(rp);

                int numStyles = reader.ReadInt32();
                pt.Styles = new bool[numStyles];
                for (int j = 0; j < numStyles; ++j)
                {
                    pt.Styles[j] = reader.ReadBoolean();
                }
            }

            // Reused splines keep their existing mesh; their data is read only to advance the
            // stream.
            if (reuseIndex == -1)
            {
                splineComp.BuildMesh(renderPoints);
            }
        }

        SFEditorObject editorObject = sceneObject.GetComponentInChildren<SFEditorObject>();
        if (editorObject == null)
        {
            editorObject = sceneObject.AddComponent<SFEditorObject>();
        }

        // Component names are always read, but only new objects add the components.
        if (version >= 7)
        {
            int numComponents = reader.ReadInt32();
            for (int i = 0; i < numComponents; ++i)
            {
                string compName = reader.ReadString();
                if (reuseIndex == -1)
                {
                    editorObject.AddComponent(compName);
                }
            }
        }

        // Only new objects get their variables initialised, so reused objects keep their current
        // values.
        if (reuseIndex == -1)
        {
            editorObject.InitializeVariables();
        }

        // Files older than version 8 hold one bool and six floats here, which are read and
        // discarded.
        if (version < 8)
        {
            // no longer used
            reader.ReadBoolean();
            reader.ReadSingle();
            reader.ReadSingle();
            reader.ReadSingle();
            reader.ReadSingle();
            reader.ReadSingle();
            reader.ReadSingle();
        }

        // A value is applied to the first variable whose name matches; saved variables with no
        // match are skipped. An unknown type leaves the value null.
        int numVariables = reader.ReadInt32();
        for (int i = 0; i < numVariables; ++i)
        {
            string varName = reader.ReadString();
            SFEditorVariableType varType = (SFEditorVariableType)reader.ReadInt32();
            object varVal = null;
            if (varType == SFEditorVariableType.Bool)
            {
                varVal = reader.ReadBoolean();
            }
            else if (varType == SFEditorVariableType.String)
            {
                varVal = reader.ReadString();
            }
            else if (varType == SFEditorVariableType.Float)
            {
                varVal = reader.ReadSingle();
            }
            else if (varType == SFEditorVariableType.Color)
            {
                varVal = new Color(reader.ReadSingle(), reader.ReadSingle(),
                             reader.ReadSingle(), reader.ReadSingle());
            }
            else if (varType == SFEditorVariableType.Reference)
            {
                varVal = reader.ReadInt32();
            }
            else if (varType == SFEditorVariableType.Rectangle)
            {
                varVal = new Rect(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
            }

            foreach (SFEditorVariable ev in editorObject.EditorVariables)
            {
                if (ev.Name == varName)
                {
                    // References are always recorded, even on reused objects, so DeserializeScene
                    // can point them at the rebuilt scene list. Other values reach only new
                    // objects.
                    if (varType == SFEditorVariableType.Reference)
                    {
                        _deserializationReferences[ev] = (int)varVal;
                    }
                    else if (reuseIndex == -1)
                    {
                        ev.SetValueMethod(varVal);
                    }
                    break;
                }
            }
        }

        if (version >= 5)
        {
            int numPoints = reader.ReadInt32();
            // Points are replaced only when the object has a mover and the count is above zero.
            // The four trailing settings are read to keep the stream aligned and are not assigned
            // in this method.
            if (numPoints > 0)
            {
                SFMover mover = sceneObject.GetComponent<SFMover>();
                if (mover != null)
                {
                    mover.Points = new SFMoverPoint[numPoints];
                }
                for (int i = 0; i < numPoints; ++i)
                {
                    SFMoverPoint moverPoint = new SFMoverPoint()
                    {
                        Pos = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()),
                        WaitTime = reader.ReadSingle()
                    };
                    if (mover != null)
                    {
                        mover.Points[i] = moverPoint;
                    }
                }
                bool movesForward = reader.ReadBoolean();
                bool autoPlay = reader.ReadBoolean();
                float velocity = reader.ReadSingle();
                bool looping = reader.ReadBoolean();
            }
            // Group member indexes exist only in version 5 files and later, and go to TempRefs
            // until DeserializeScene can resolve them.
            SFEditorGroup group = sceneObject.GetComponent<SFEditorGroup>();
            if (group != null)
            {
                group.TempRefs = new List<int>();
                int numMembers = reader.ReadInt32();
                for (int i = 0; i < numMembers; ++i)
                {
                    group.TempRefs.Add(reader.ReadInt32());
                }
            }
        }

        // update visibility
        if (reuseIndex != -1 && editorObject.HideInGame)
        {
            Renderer[] rs = editorObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in rs)
            {
                if (r is MeshRenderer && r.gameObject.GetComponent<TextMesh>() == null)
                {
                    continue;
                }
                if (r.gameObject.GetComponent<ParticleSystem>() != null)
                {
                    continue;
                }
                r.enabled = true;
            }
        }

        return sceneObject;
    }
}
