// Stand-in for the Unity engine: UnityEngine.UI components (graphics, selectables, scroll rect), without rendering.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		float _fillAmount = 1f;
		public Sprite sprite { get; set; }
		public Type type { get; set; }
		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		// Off when this or a CanvasGroup up the parents is not interactable.
		public virtual bool IsInteractable()
		{
			return interactable && CanvasGroup.Allow(transform, g => g.interactable);
		}

		protected bool Accepts()
		{
			return IsActive() && IsInteractable();
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

		/// <summary>
		/// Any pointer button clicks here, while Unity's Button reacts only to the left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (Accepts())
				onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		bool _isOn;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public ToggleGroup group { get; set; }

		// As Unity: only a change fires; in a group turning on turns the others off first.
		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value)
					return;
				_isOn = value;
				if (group != null && group.IsActive() && IsActive() && (_isOn || (!group.AnyTogglesOn() && !group.allowSwitchOff)))
				{
					_isOn = true;
					group.NotifyToggleOn(this);
				}
				onValueChanged.Invoke(_isOn);
			}
		}

		/// <summary>
		/// Any pointer button toggles here, while Unity's Toggle reacts only to the left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (Accepts())
				isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff { get; set; }

		// Members are the active toggles whose group is this one (Unity registers them on enable).
		Toggle[] Members()
		{
			return System.Array.FindAll(FindObjectsOfType<Toggle>(), t => t.group == this && t.IsActive());
		}

		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle t in Members())
				if (t != toggle)
					t.isOn = false;
		}

		public bool AnyTogglesOn()
		{
			return System.Array.Exists(Members(), t => t.isOn);
		}
	}

	public class Slider : Selectable, IPointerDownHandler, IDragHandler
	{
		public class SliderEvent : UnityEvent<float> { }
		float _minValue, _maxValue = 1f, _value;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get { return _minValue; } set { _minValue = value; Set(_value); } }
		public float maxValue { get { return _maxValue; } set { _maxValue = value; Set(_value); } }
		public float value { get { return _value; } set { Set(value); } }

		void Set(float v)
		{
			v = Mathf.Clamp(v, _minValue, _maxValue);
			if (_value == v)
				return;
			_value = v;
			onValueChanged.Invoke(v);
		}

		// Left to right along the slider's own rect.
		void SetFromPointer(PointerEventData eventData)
		{
			RectTransform rt = transform as RectTransform;
			if (!Accepts() || rt == null || rt.rect.width <= 0f)
				return;
			Rect r = rt.rect;
			value = Mathf.Lerp(_minValue, _maxValue, (rt.InverseTransformPoint(eventData.position).x - r.xMin) / r.width);
		}

		public virtual void OnPointerDown(PointerEventData eventData) { SetFromPointer(eventData); }
		public virtual void OnDrag(PointerEventData eventData) { SetFromPointer(eventData); }
	}

	public class InputField : Selectable
	{
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }
		string _text = "";
		/// <summary>
		/// Nothing in this stub invokes onEndEdit, while Unity fires it when editing ends. Setting
		/// text raises only onValueChanged.
		/// </summary>
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public Text textComponent { get; set; }

		public string text
		{
			get { return _text; }
			set
			{
				value = value ?? "";
				if (_text == value)
					return;
				_text = value;
				if (textComponent != null)
					textComponent.text = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	// Clamped movement, no inertia; the viewport is the scroll rect's own RectTransform.
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		Vector2 _pointerStart;
		Vector3 _contentStart;
		bool _dragging;
		public RectTransform content { get; set; }

		public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(0, value); } }
		public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(1, value); } }

		static void Span(RectTransform rt, int axis, out float min, out float size)
		{
			Vector3[] c = new Vector3[4];
			rt.GetWorldCorners(c);
			min = float.MaxValue;
			float max = float.MinValue;
			foreach (Vector3 p in c)
			{
				float v = axis == 0 ? p.x : p.y;
				min = Mathf.Min(min, v);
				max = Mathf.Max(max, v);
			}
			size = max - min;
		}

		// Hidden length is how much of the content does not fit in the view along the axis.
		void Measure(int axis, out float viewMin, out float contentMin, out float hidden)
		{
			float viewSize, contentSize;
			Span((RectTransform)transform, axis, out viewMin, out viewSize);
			Span(content, axis, out contentMin, out contentSize);
			hidden = contentSize - viewSize;
		}

		float GetNormalized(int axis)
		{
			float viewMin, contentMin, hidden;
			Measure(axis, out viewMin, out contentMin, out hidden);
			if (hidden <= 0f)
				return viewMin > contentMin ? 1f : 0f;
			return (viewMin - contentMin) / hidden;
		}

		void SetNormalized(int axis, float value)
		{
			float viewMin, contentMin, hidden;
			Measure(axis, out viewMin, out contentMin, out hidden);
			float shift = viewMin - value * hidden - contentMin;
			content.position += axis == 0 ? new Vector3(shift, 0f, 0f) : new Vector3(0f, shift, 0f);
		}

		bool Scrolls(int axis)
		{
			float viewMin, contentMin, hidden;
			Measure(axis, out viewMin, out contentMin, out hidden);
			return hidden > 0f;
		}

		/// <summary>
		/// Any pointer button starts a drag here, while Unity's ScrollRect drags only with the left
		/// button and also honours its horizontal and vertical flags, which this stub lacks.
		/// </summary>
		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			_dragging = IsActive() && content != null;
			_pointerStart = eventData.position;
			if (_dragging)
				_contentStart = content.position;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!_dragging || !IsActive())
				return;
			Vector2 d = eventData.position - _pointerStart;
			content.position = _contentStart + new Vector3(Scrolls(0) ? d.x : 0f, Scrolls(1) ? d.y : 0f, 0f);
			for (int axis = 0; axis < 2; axis++)
			{
				float n = GetNormalized(axis);
				if (Scrolls(axis) && (n < 0f || n > 1f))
					SetNormalized(axis, Mathf.Clamp01(n));
			}
		}

		public virtual void OnEndDrag(PointerEventData eventData) { _dragging = false; }
	}
}
