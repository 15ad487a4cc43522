using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boss health bar: SetHealth fills it, UpdateHealth drains it to the new health over
/// UpdateDuration, its colour going from StartColor (full) to EndColor (empty).
/// </summary>
public class SFHealthBar : MonoBehaviour {

	public Image Fill;
	public Color StartColor = Color.green;
	public Color EndColor = Color.red;
	public float UpdateDuration = 0.5f;

	float _maxHealth = 1;
	float _shown;
	float _from;
	float _target;
	float _time;

	public void SetHealth(float maxHealth)
	{
		_maxHealth = maxHealth > 0 ? maxHealth : 1;
		_shown = _from = _target = _maxHealth;
		_time = UpdateDuration;
		Show();
	}

	public void UpdateHealth(float health)
	{
		_from = _shown;
		_target = Mathf.Max(health, 0);
		_time = 0;
	}

	void Update()
	{
		if (_time >= UpdateDuration)
		{
			return;
		}
		_time += Time.unscaledDeltaTime;
		_shown = UpdateDuration > 0 ? Mathf.Lerp(_from, _target, _time / UpdateDuration) : _target;
		Show();
	}

	void Show()
	{
		float fraction = _shown / _maxHealth;
		Fill.fillAmount = fraction;
		Fill.color = Color.Lerp(EndColor, StartColor, fraction);
	}
}
