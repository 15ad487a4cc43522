/*
 * Runs a periodic acid stream: Start shapes a line renderer from this object down to the end
 * point, then Update alternates between an active phase lasting duration and an idle phase lasting
 * interval, the first switch coming after delay. A width multiplier ramps toward 1 while active
 * and toward 0 while idle. Together with the scrolling texture offset, it sizes both the line and
 * the box collider, so the hitbox lengthens as the flow advances.
 */
using UnityEngine;

public class SFAcid : MonoBehaviour {

	public LineRenderer lineren;
	public Transform end;
	public float interval = 1;
	public float duration = 2;
	public float width = 2;
	public float delay;
	bool active;
	float wmultiplier;
	float change_time;
	public ParticleSystem parts;
	public BoxCollider2D col;
	public float CollisionEnableDelay;

	private AudioSource _defaultAudioSource;

	void Start () {
		if (lineren != null) {
			// Example: end y = -19 gives RoundToInt(-22) / 4 = -5, absolute 5, so 8 vertices, with
			// indices 2 to 4 set in the loop and 5 to 7 after it.
			int segments = Mathf.Abs(Mathf.RoundToInt(end.localPosition.y - 3) / 4);
			lineren.SetVertexCount(3 + segments);
			for (int i=2; i<segments; i++) {
				lineren.SetPosition(i, new Vector3(0, (end.localPosition.y-3)/segments *(i - 1), 0));
			}
			lineren.SetPosition(segments, new Vector3(0, end.localPosition.y + 1.5f, 0));
			lineren.SetPosition(segments + 1, new Vector3(0, end.localPosition.y + 0.5f, 0));
			lineren.SetPosition(segments + 2, end.localPosition);
		}
		change_time = Time.time + delay;

		_defaultAudioSource = GetComponentInChildren<AudioSource>();
		if (_defaultAudioSource != null) {
			_defaultAudioSource.playOnAwake = false;
		}
	}


	void Update () {
		if (active) {
			// With interval 0 or less, the stream never switches off once active.
			if (change_time < Time.time && interval > 0) {
				active = false;
				parts.enableEmission = false;
				change_time = Time.time + interval;

				if (_defaultAudioSource != null) {
					SFTimerManager.GetInstance().FadeoutAudioSource(_defaultAudioSource, 0.5f, false);
				}
			}
			if (wmultiplier < 1) {
				// Widening takes half a second, while narrowing below takes a full second.
				wmultiplier += Time.deltaTime * 2;
				if (wmultiplier > 1) {
					wmultiplier = 1;
				}
			}
		}
		else {
			if (change_time < Time.time) {
				active = true;
				// The collider turns on only after CollisionEnableDelay; the null check covers the
				// object being destroyed before the timer fires.
				SFTimerManager.GetInstance().AddTimer(CollisionEnableDelay, () => {
					if (this == null) return;
					col.enabled = true;
				});
				parts.enableEmission = true;
				change_time = Time.time + duration;

				if (lineren != null) {
					// An offset of 1 makes flowFraction start at 0, so the collider grows from
					// zero length: after 1 s the offset is 0.5 and the fraction 0.5, and after 2 s
					// it is full.
					lineren.material.mainTextureOffset = new Vector2(1, 0);
				}

				if (_defaultAudioSource != null) {
					_defaultAudioSource.Play();
				}

			}
			if (wmultiplier > 0) {
				wmultiplier -= Time.deltaTime;
				if (wmultiplier < 0) {
					wmultiplier = 0;
					// The collider is disabled only once the width has fully reached 0.
					col.enabled = false;
				}
			}
		}
		if (lineren != null) {
			lineren.SetWidth(width * wmultiplier, width * 2 * wmultiplier);
			lineren.material.mainTextureOffset += new Vector2(-Time.deltaTime / 2, 0);
			float flowFraction = Mathf.Min(-lineren.material.mainTextureOffset.x + 1, 1);
			col.size = new Vector2(width * wmultiplier, Mathf.Abs(end.localPosition.y) * flowFraction);
			// Shifting by half the height keeps the collider's top at the origin, so it extends
			// downward.
			col.offset = new Vector2(0, -col.size.y / 2);
		}
	}
}
