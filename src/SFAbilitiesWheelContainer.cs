/*
 * Drives a rotatable wheel whose 45° positions map to eight indices into a Type-sorted list of
 * SFAbilityGui slots. Pointer presses, drags and releases on the wheel itself, or on a slot
 * (relayed through SFEventDelegator), turn the wheel to follow the pointer. On release a target
 * rotation is chosen: either the nearest 45° step, or, after a short tap on a slot, the step that
 * brings that slot into the selected position. Update then eases the wheel toward the target,
 * enlarges the nearest slot and plays the drag sound, and on arrival shows the selection's name,
 * description and glow. Crystal and center presses send upgrade or info requests for the selected
 * ability as broadcast events, and _usable blocks input from an upgrade request until its success
 * or failure reply.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System.Linq;

public class SFAbilitiesWheelContainer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
	public Camera UICamera;
	public Transform CenterGooContainer;
	public Text AbilityNameText;
	public Text AbilityDescriptionText;
	public Text AbilityLevelText;
	public Text AbilityLevelUpCostText;
	public Transform[] Speculars;
	public Animator WheelAnimator;
	public AudioSource ResetAudioSource;
	public AudioSource WheelAudioSource;
	public AudioClip SnapSound;
	public Image Glow;
	public Image Glow2;
	public Sprite[] Skins;

	/// <summary>
	/// A wheel position index from 0 to 7 picks an entry from this list, so slot order follows the
	/// order of the Type enum.
	/// </summary>
	private List<SFAbilityGui> _abilities;
	private bool _dragging;
	/// <summary>
	/// Turns true on the first drag event and clears only when a snap completes, unlike _dragging,
	/// which clears on release; while it is true, releasing on the selected slot does not count as
	/// a tap.
	/// </summary>
	private bool _realDragging;
	/// <summary>
	/// Pointer angle at the press minus the wheel's z at that moment, so setting z to the current
	/// pointer angle minus this value keeps the grabbed point under the pointer.
	/// </summary>
	private float _startAngle;
	/// <summary>
	/// False from an upgrade request until OnAbilityUpgraded or OnAbilityUpgradeFailed; every
	/// pointer handler, and the crystal and center handlers, return early while it is false.
	/// </summary>
	private bool _usable = true;
	/// <summary>
	/// Snap speed in degrees per second, passed to Quaternion.RotateTowards scaled by deltaTime.
	/// </summary>
	private float _turningRate = 80f;
	private Quaternion _targetRotation = Quaternion.identity;
	private Quaternion _centerTargetRotation = Quaternion.identity;
	/// <summary>
	/// True from release until the wheel reaches _targetRotation; crystal and center presses are
	/// ignored meanwhile.
	/// </summary>
	private bool _snapToNearestSlot;
	/// <summary>
	/// The ability resting in the selected position; null from the first drag or release until the
	/// snap finishes.
	/// </summary>
	private SFAbilityGui _realSelectedAbility;
	/// <summary>
	/// Set on release for the target position, before the wheel has arrived there.
	/// </summary>
	private SFAbilityGui _selectedAbility;
	private int _previousWheelRotation;
	private int _prevAbilityZoom;
	/// <summary>
	/// Holds (int) of the pressed SFAbilityTypes, or -1 when the press began on the wheel itself;
	/// OnWheelReleased resets it.
	/// </summary>
	private int _abilityClicked = -1;

	


	private void Start () {
		_abilities = FindObjectsOfType<SFAbilityGui>().OrderBy(x => x.Type).ToList();
		SortedDictionary<int, SFAbility> abilities = SFSingleton<SFAbilityManager>.Instance.GetAbilities();
		
		foreach(KeyValuePair<int, SFAbility> entry in abilities) 
		{
			SFAbility ability = entry.Value;
			// First throws if no slot's Type matches the ability's, so each ability the manager
			// returns needs a matching SFAbilityGui in the scene.
			SFAbilityGui abilityGui = _abilities.First(x => x.Type == ability.GetType());
			abilityGui.UpdateInfo(ability.GetColor(), ability.GetCurrentLevel(), ability.GetLevels());
		}

		
		SFEventDelegator.AddListener<PointerEventData, SFAbilityTypes>(SFCallback.Types.ON_ABILITY_POINTER_DOWN, OnAbilityClicked);
		SFEventDelegator.AddListener<PointerEventData, SFAbilityTypes>(SFCallback.Types.ON_ABILITY_DRAGGED, OnAbilityDragged);
		SFEventDelegator.AddListener<PointerEventData, SFAbilityTypes>(SFCallback.Types.ON_ABILITY_POINTER_UP, OnAbilityReleased);

		SFEventDelegator.AddListener<SFAbility>(SFCallback.Types.ON_ABILITY_UPGRADED, OnAbilityUpgraded);
		SFEventDelegator.AddListener<SFAbility>(SFCallback.Types.ON_ABILITY_UPGRADE_FAILED, OnAbilityUpgradeFailed);
		SFEventDelegator.AddListener(SFCallback.Types.ON_ABILITY_RESETED, OnAbilityReset);
		SFEventDelegator.AddListener(SFCallback.Types.ON_CENTER_GOO_POINTER_DOWN, OnCenterGooPressed);
		SFEventDelegator.AddListener(SFCallback.Types.ON_CRYSTAL_POINTER_DOWN, OnCrystalPressed);

		// Uses the same angle-to-index rule as a release: _targetRotation is identity, so z = 0
		// becomes 360, and 360/45 − 2 = 6 selects the seventh slot in Type order.
		int wheelPosition = (int)(_targetRotation.eulerAngles.z);
		if(wheelPosition == 0) {
			wheelPosition = 360;
		}
		int abilityIndex = (wheelPosition / 45) - 2;
		if(abilityIndex < 0) {
			abilityIndex = 8 + abilityIndex;
		}
		_selectedAbility = _abilities[abilityIndex];
		_selectedAbility.transform.localScale += new Vector3(0.05f, 0.05f, 0.05f);
		_realSelectedAbility = _selectedAbility;
		UpdateSelectedAbilityStats();
	}

	private void OnEnable()
	{
		_numRotates = 0;
		UpdateCrystal();
	}

	/// <summary>
	/// Depends only on whether at least one crystal remains: 3 left shows "x 3", and none shows an
	/// empty string.
	/// </summary>
	void UpdateCrystal() {
		bool hasEnough = SFSingleton<SFAbilityManager>.Instance.HasEnoughCrystals(1);
		WheelAnimator.SetBool("HasCrystals", hasEnough);
		AbilityLevelUpCostText.text = hasEnough ? "x " + SFSingleton<SFAbilityManager>.Instance.GetRemainingCrystals() : string.Empty;
	}

	void OnAbilityClicked(PointerEventData data, SFAbilityTypes abilityType) 
	{
		if(!_usable)
		{
			return;
		}		
		// Remembered so that OnWheelReleased can turn this slot into place if the wheel barely
		// moves.
		_abilityClicked = (int)abilityType;
		OnWheelClicked(data);
	}

	void OnAbilityDragged(PointerEventData data, SFAbilityTypes abilityType) 
	{
		if(!_usable)
		{
			return;
		}		
		OnWheelDragged(data);
	}

	void OnAbilityReleased(PointerEventData data, SFAbilityTypes abilityType) 
	{
		if(!_usable)
		{
			return;
		}		
		// This runs before OnWheelReleased because OnCenterGooPressed ignores presses while
		// _snapToNearestSlot is set, and the release sets it. It fires only when the released slot
		// is the one already at rest and no drag happened.
		if(_realSelectedAbility != null && _realSelectedAbility.Type == abilityType && !_realDragging) { //click on selected ability
			OnCenterGooPressed();
		}
		OnWheelReleased(data);
	}

	public void OnPointerDown(PointerEventData data) 
	{
		if(!_usable)
		{
			return;
		}		
		OnWheelClicked(data);
	}

	public void OnDrag(PointerEventData data) 
	{
		if(!_usable)
		{
			return;
		}		
		OnWheelDragged(data);
	}

	public void OnPointerUp(PointerEventData data)
	{
		if(!_usable)
		{
			return;
		}		
		OnWheelReleased(data);
	}

	public void OnWheelClicked(PointerEventData data) {

		if (_wheelLocked) return; // wheell is locked

		WheelAudioSource.volume = 1;
		// Stored as whole degrees for the tap test in OnWheelReleased.
		_previousWheelRotation = (int)transform.rotation.eulerAngles.z;
		Vector3 screenPoint = UICamera.WorldToScreenPoint(transform.position);
       	screenPoint.z = 0;
       	Vector3 relative = new Vector3 (data.position.x, data.position.y, 0) - screenPoint;
       	// Vector2.Angle gives an unsigned 0–180° from the +x axis; mirroring it when the pointer
       	// is below the center yields a full 0–360° counterclockwise angle.
       	_startAngle = Vector2.Angle(new Vector2(1, 0), relative);
       	if (data.position.y < screenPoint.y) {
			_startAngle = 360 - _startAngle;
		}       	

       	// Example: with the wheel at 90° and a press at pointer angle 120°, the value is 30, so
       	// moving the pointer to 150° sets the wheel to 120°.
       	_startAngle -= transform.rotation.eulerAngles.z;


		_dragging = true;
		_snapToNearestSlot = false;
	}

	public void OnWheelDragged(PointerEventData data) 
	{
		if (_wheelLocked) return; //its locked
		_realDragging = true;
		_realSelectedAbility = null;

		Vector3 screenPoint = UICamera.WorldToScreenPoint(transform.position);
       	screenPoint.z = 0;
       	Vector3 relative = new Vector3 (data.position.x, data.position.y, 0) - screenPoint;
       	float angle = Vector2.Angle(new Vector2(1, 0), relative);
       	if (data.position.y < screenPoint.y) {
			angle = 360 - angle;
		}   
		transform.eulerAngles = new Vector3(0, 0, angle - _startAngle);
		// The center container's z is set to the negative of the wheel's.
		CenterGooContainer.eulerAngles = new Vector3(0, 0, -(angle - _startAngle));
	}

	public void OnWheelReleased(PointerEventData data) {

		if (_wheelLocked) return;

		_dragging = false;
		_snapToNearestSlot = true;
		_realSelectedAbility = null;		

       	// Truncated to whole degrees; both the tap test and the rounding to a 45° step use this
       	// value.
       	int originalWheelZRot = (int)transform.rotation.eulerAngles.z;
       	int targetWheelZRot = 0;

		int abilityIndex = 0;

		// Tap case: a slot was pressed and the wheel moved under 10°. The target is the inverse of
		// index = z/45 − 2, so index 2 gives 180°, and index 7 gives 405°, the same rotation as
		// 45°.
		if(_abilityClicked != -1 && Mathf.Abs(originalWheelZRot - _previousWheelRotation) < 10f) {
			SFAbilityGui clickedAbilityGui = _abilities.FirstOrDefault(x => (int)x.Type == _abilityClicked);
			abilityIndex = _abilities.IndexOf(clickedAbilityGui);

			targetWheelZRot = 90 + (abilityIndex*45);
			if(targetWheelZRot == 0) {
				targetWheelZRot = 360;
			}
			_targetRotation = Quaternion.Euler(new Vector3(transform.rotation.x, transform.rotation.y, targetWheelZRot));
			_centerTargetRotation = Quaternion.Euler(new Vector3(transform.rotation.x, transform.rotation.y, -targetWheelZRot));
			_abilityClicked = -1;
		} else {
			_abilityClicked = -1;
			// Otherwise z is rounded to the nearest multiple of 45: z = 130 leaves 40 > 22.5 and
			// goes up to 135 (index 1), z = 100 leaves 10 and goes down to 90 (index 0), and z =
			// 350 goes up to 360 (index 6).
			float diff = Mathf.Abs(originalWheelZRot) % 45;

			targetWheelZRot = diff > 22.5f ? (int)(Mathf.Ceil((float)originalWheelZRot / 45) * 45) : (int)(Mathf.Floor((float)originalWheelZRot / 45) * 45);

			_targetRotation = Quaternion.Euler(new Vector3(transform.rotation.x, transform.rotation.y, targetWheelZRot));
			_centerTargetRotation = Quaternion.Euler(new Vector3(transform.rotation.x, transform.rotation.y, -targetWheelZRot));

			if(targetWheelZRot == 0) {
				targetWheelZRot = 360;
			}
			abilityIndex = (targetWheelZRot / 45) - 2;
			if(abilityIndex < 0) {
				abilityIndex = 8 + abilityIndex;
			}
		}

		// The stats text, the glow and _realSelectedAbility are updated only after Update finishes
		// the snap.
		_selectedAbility = _abilities[abilityIndex];
	}

	void OnCrystalPressed()
	{
		if(_selectedAbility == null)
		{
			return;
		}

		if(_snapToNearestSlot) 
		{
			return;
		}

		if(!_usable)
		{
			return;
		}

		SFAbility selectedAbility = SFSingleton<SFAbilityManager>.Instance.GetAbility(_selectedAbility.Type);

		if(selectedAbility.HasMaxLevel()) 
		{
			return;
		}

		// Checks the cost of the level after the current one; for example, current level 2 checks
		// GetLevelCost(3).
		bool hasEnoughCrystals = SFSingleton<SFAbilityManager>.Instance.HasEnoughCrystals(selectedAbility.GetLevelCost(selectedAbility.GetCurrentLevel() + 1) );
		if(!hasEnoughCrystals)
		{
			return;
		}

		// Input stays locked until the upgraded or failed reply arrives, so _selectedAbility
		// cannot change before the delayed broadcast reads it 0.5 s after the InsertCrystal
		// trigger.
		_usable = false;
		SFDebug.Log("Setting _usabled : " + _usable);
		WheelAnimator.SetTrigger("InsertCrystal");		
		SFTimerManager.GetInstance().AddTimer(0.5f, delegate 
		{
			SFEventDelegator.Broadcast(SFCallback.Types.ON_CRYSTAL_USED_FOR_ABILITY_UPGRADE_CLICKED, _selectedAbility.Type);
		}, false);
	}

	void OnAbilityUpgraded(SFAbility ability) 
	{
		if(ability == null)
		{
			return;
		}

		if(_selectedAbility == null)
		{
			return;
		}
		
		// Input is unlocked before the type test, so an upgrade of any ability ends the lock, but
		// only the selected ability's text, ring and crystal count are refreshed.
		_usable = true;
		SFDebug.Log("Setting _usabled : " + _usable);
		if(ability.GetType() != _selectedAbility.Type)
		{
			return;
		}

		UpdateSelectedAbilityStats();
		_selectedAbility.UpdateLevel(ability.GetCurrentLevel(), ability.GetLevels());
		UpdateCrystal();
	}

	void OnAbilityUpgradeFailed(SFAbility ability) 
	{
		_usable = true;
	}

	void OnAbilityReset() 
	{
		if(_selectedAbility != null) 
		{
			UpdateSelectedAbilityStats();
			// UpdateLevel(-1, 1) animates the selected ring toward (−1 + 1) / 1 = 0; the other
			// slots' rings are not touched here.
			_selectedAbility.UpdateLevel(-1, 1);
		}

		UpdateCrystal();
		//Play Sound reset wheel movement
		if(ResetAudioSource != null){
			ResetAudioSource.Play();
		}
	}

	void OnCenterGooPressed() 
	{
		if(_selectedAbility == null) 
		{
			return;
		}
		
		if(!_usable) 
		{
			return;
		}

		if(_snapToNearestSlot)
		{
			return;
		}

		// Reached only when something is selected, input is not locked, and no snap is in
		// progress.
		SFEventDelegator.Broadcast(SFCallback.Types.ON_ABILITY_INFOS_REQUESTED, _selectedAbility.Type);
	}

	void Update () 
	{
		// zoom is the wheel position in slot units, wrapped into roughly −0.5 to 7.5 so that
		// rounding gives the nearest index; for example, z = 100 gives about 0.22, which is index
		// 0.
		float zoom = transform.eulerAngles.z / 45 - 2f;
		if(zoom < 0) {
			zoom += 8;
		}


		if(zoom > 7.5f) 
		{
			zoom -= 8;
		}
		int idx = Mathf.RoundToInt(zoom);

		// The scale is 1.3 exactly on a slot and falls to 0.8 halfway between two slots, the same
		// size the previous slot is reset to; at z = 100 it is about 1.08.
		float zoomDiff = 1.3f - Mathf.Abs(zoom - idx);
		_abilities[idx].transform.localScale = new Vector3(zoomDiff, zoomDiff, zoomDiff);		

		if(idx != _prevAbilityZoom) {
			_abilities[_prevAbilityZoom].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
		}
		_prevAbilityZoom = idx;

		// Resets the speculars' world rotation to zero every frame, so they do not turn with the
		// wheel.
		for(int i = 0; i < Speculars.Length; i++) {
			Speculars[i].eulerAngles = Vector3.zero;
		}

		if (_dragging) 
		{
			if(!WheelAudioSource.isPlaying) 
			{
				WheelAudioSource.Play();
			}

			Glow.enabled = false;
			Glow2.enabled = false; 

			// _prevAng is the previous frame's zoom, so the difference is the slots moved per
			// frame, and steps of 0.1 slot or more leave the pitch unchanged. Otherwise the pitch
			// eases toward 15 times the step (0.05 aims at 0.75); values under 0.2 mute it, and
			// the rest are raised to at least 0.5.
			if(_prevAng != zoom 
				&& Mathf.Abs(zoom - _prevAng) * 10f < 1f) 
			{	
				WheelAudioSource.pitch = Mathf.Lerp(WheelAudioSource.pitch, Mathf.Abs(zoom - _prevAng) * 15f, Time.deltaTime*60f);
				if(WheelAudioSource.pitch < 0.2)
				{
					WheelAudioSource.pitch = 0f;
				}
				else 
				{
					WheelAudioSource.pitch = Mathf.Max(WheelAudioSource.pitch, 0.5f);
				}
			}
			_prevAng = zoom;		
			// Kept false while dragging, so a snap can begin only after a release sets it.
			_snapToNearestSlot = false;
		} 
		else if(_snapToNearestSlot) 
		{			
			// The snap ends when the Euler z equals the target's; RotateTowards lands exactly on
			// the target once the remaining angle is within one step of 80° × deltaTime.
			if(transform.rotation.eulerAngles.z != _targetRotation.eulerAngles.z) 
			{
				WheelAudioSource.pitch = 1f;
				transform.rotation = Quaternion.RotateTowards(
					transform.rotation,
					_targetRotation,
					_turningRate * Time.deltaTime
				);
				CenterGooContainer.rotation = Quaternion.RotateTowards(
					CenterGooContainer.rotation,
					_centerTargetRotation,
					_turningRate * Time.deltaTime
				);
			}
			else 
			{
				SFTimerManager.GetInstance().FadeoutAudioSource(WheelAudioSource, 0.2f, false);
				WheelAnimator.SetTrigger("Click");
				WheelAudioSource.PlayOneShot(SnapSound);

				//Reflect active ability on Circle Image on special effects
				Glow.enabled = true;
				// idx is the slot now in the selected position, which after the snap is
				// _selectedAbility.
				Glow.color = _abilities[idx].GetComponent<SFAbilityGui>().CircleFillImage.color;
				
				Glow2.enabled = true;
				Glow2.color = Glow.color;
				_snapToNearestSlot = false;
				_realDragging = false;
				_realSelectedAbility = _selectedAbility;
				UpdateSelectedAbilityStats();

				// Counts completed snaps since the last OnEnable; the third one shows the
				// ability-levels tutorial, followed by the crystal tutorial.
				_numRotates++;
				if(_numRotates == 3)
				{
					SFTutorial.ShowTutorial("TutorialAbilityLevels", delegate 
					{
						//show next
						//the tutorial on how to level up abilities
						SFTutorial.ShowTutorial("TutorialUseCrystal", null, 0.5f);
					}, 0.5f);
				}
			}
		}
	}

	void UpdateSelectedAbilityStats() 
	{
		SFAbility ability = SFSingleton<SFAbilityManager>.Instance.GetAbility(_selectedAbility.Type);

		// The level is shown 1-based, so current level 0 of 5 levels reads "[LEVEL 1/5]".
		AbilityNameText.text = ability.GetName() + " <color=white>[LEVEL " +  (ability.GetCurrentLevel() + 1) + "/" + ability.GetLevels() + "]</color>";
		AbilityDescriptionText.text = ability.GetCurrentLevelDescription();

	}

	private int roundUp(int numToRound, int multiple) {
		if(multiple == 0) {
			return numToRound;
		}

		int remainder = numToRound % multiple;
		if(remainder == 0) {
			return numToRound;
		}
		return numToRound + multiple - remainder;

	}

	private int roundDown(int numToRound, int multiple) 
	{
		if(multiple == 0) 
		{
			return numToRound;
		}
		
		int remainder = numToRound % multiple;
		if(remainder == 0) 
		{
			return numToRound;
		}
		return numToRound - remainder;
	}

	/// <summary>
	/// This lock is separate from _usable and blocks only rotation: crystal and center presses
	/// still work, and a tap on the resting slot still requests info because that check runs before
	/// OnWheelReleased returns.
	/// </summary>
	public void DisableWheel()
	{
		SFDebug.Log("disabling wheel");
		_wheelLocked = true;
	}

	public void EnableWheel()
	{
		SFDebug.Log("enabling wheel");
		_wheelLocked = false;
	}

	private bool _wheelLocked = false; //locks / unlocks wheel from being draggable
	private int _numRotates = 0;
	private float _prevAng = 0f;
}
