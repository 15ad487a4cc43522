using UnityEngine;
using UnityEngine.UI;

public class SFFps : MonoBehaviour {
	public Text txt;

	float fps;
	float nextUpdate;
	float frames;
	float updaterate = 1;

	void Start () {
		// The first window starts now, however late the component starts.
		nextUpdate = Time.time;
	}

	void Update () {
		if(Time.time < nextUpdate) {
			frames++;
		}else {
			// Counts frames for one updaterate-second window; with updaterate 1, 60 frames counted
			// gives 60 fps.
			fps = frames * updaterate;
			txt.text = "fps: " + Mathf.Round(fps);
			frames = 0;
			nextUpdate += updaterate;
		}
	}
}
