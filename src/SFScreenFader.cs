using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Full-screen image whose alpha fades in real time: FadeOut to opaque, FadeIn to clear (then it
/// stops catching pointers). GetInstance is null while the fader is inactive.
/// </summary>
public class SFScreenFader : MonoBehaviour
{
	private static SFScreenFader _instance;

	public static SFScreenFader GetInstance()
	{
		return _instance;
	}

	void OnEnable()
	{
		_instance = this;
	}

	void OnDisable()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void FadeOut(float duration, UnityAction onFinished)
	{
		Fade(1, duration, onFinished);
	}

	public void FadeIn(float duration, UnityAction onFinished = null)
	{
		Fade(0, duration, onFinished);
	}

	private void Fade(float alpha, float duration, UnityAction onFinished)
	{
		Image image = GetComponent<Image>();
		image.enabled = true;
		SFTimerManager.GetInstance().AddAnimator(image.color.a, alpha, duration, (float a) =>
		{
			image.color = new Color(image.color.r, image.color.g, image.color.b, a);
		}, false, 0, "default", true, () =>
		{
			image.enabled = alpha > 0;
			if (onFinished != null)
			{
				onFinished();
			}
		});
	}
}
