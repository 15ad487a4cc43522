/*
 * Shows and hides a beam on a repeating schedule or from a button trigger, and draws it between
 * two points. Intervals holds successive on and off durations, cycled by index. ShowBeam switches
 * the audio and every child line renderer, particle system and trigger collider together. Awake
 * must find a child AudioSource before Start or ShowBeam runs. LateUpdate stretches both lines
 * between start_point and end_point with scrolling textures; the second line is reversed and
 * scrolls at double speed.
 */
using UnityEngine;

public class SFBeam : MonoBehaviour {

	public LineRenderer lineren;
	public LineRenderer lineren2;
	public Transform start_point;
	public Transform end_point;
	public float speed;
    public float[] Intervals;
    public float Delay;
    int _curInterval = 0;

    float _lastIntervalTime;

    AudioSource _defaultAudioSource;

    private bool _beamVisible = true;

    private void Awake()
    {
        _defaultAudioSource = GetComponentInChildren<AudioSource>();
        _defaultAudioSource.playOnAwake = false;
    }


    public void Start () 
    {
        _lastIntervalTime = Time.time;
        // With a schedule the beam starts hidden; without one it stays visible unless the trigger
        // hides it.
        if (Intervals.Length > 0)
        {
            ShowBeam(false);
        }
        var trigger = GetComponent<SFButtonTriggerTarget>();
        if (trigger != null)
        {
            trigger.TriggerHandler = (bool val) =>
            {
                // A true trigger value hides the beam, and false shows it.
                ShowBeam(!val);
            };
        }
    }

	public void Update () 
    {
        if (Intervals.Length == 0)
        {
            return;
        }

        // Example with Intervals {2, 1}: the beam is hidden at start, shown 2 s plus Delay later,
        // hidden 1 s after that, then the cycle repeats.
        float curIntervalTime = Intervals[_curInterval % Intervals.Length];
        if (Time.time - Delay - _lastIntervalTime > curIntervalTime)
        {
            ShowBeam(!_beamVisible);

            _curInterval++;
            // Advancing from the previous boundary instead of the current time keeps frame length
            // from accumulating into the schedule.
            _lastIntervalTime = _lastIntervalTime + curIntervalTime;
        }
    }

    private void ShowBeam(bool show)
    {
        _beamVisible = show;

        if (_beamVisible)
        {
            _defaultAudioSource.Play();
        }
        else
        {
            SFTimerManager.GetInstance().FadeoutAudioSource(_defaultAudioSource, 0.5f, false);
        }
        
        //Line renderers
        var lines = GetComponentsInChildren<LineRenderer>();
        foreach (var line in lines)
        {
            line.enabled = show;
        }

        //Particles
        var particles = GetComponentsInChildren<ParticleSystem>();
        foreach (var part in particles)
        {
            if (show)
            {
                part.Play();
            }
            else
            {
                part.Stop();
                part.Clear();
            }
        }
        
        //Colliders
        var colliders = GetComponentsInChildren<Collider2D>();
        foreach (var col in colliders)
        {
            // Only trigger colliders are switched; solid colliders keep their state.
            if (col.isTrigger)
            {
                col.enabled = show;
            }
        }


    }

    void LateUpdate () 
    {
        lineren.SetPosition(0, start_point.position);
        lineren.SetPosition(1, end_point.position);
        lineren2.SetPosition(1, start_point.position);
        lineren2.SetPosition(0, end_point.position);
        lineren.material.mainTextureOffset = new Vector2(Time.time * speed, 0);
        lineren2.material.mainTextureOffset = new Vector2(Time.time * (speed*2), 0);
	}
}
