// Stand-in for the Unity engine: UnityEngine.EventSystems (pointer events, handlers, EventTrigger) and the
// host's pointer (EventSystemHost), which the player drives instead of Unity's input module and raycaster.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return enabled && gameObject.activeInHierarchy; }
	}

	public class BaseEventData { }

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class PointerEventData : BaseEventData
	{
		public Vector2 position, delta, pressPosition;
		public GameObject pointerPress, pointerDrag;
		public RaycastResult pointerCurrentRaycast;
		public bool eligibleForClick, dragging;
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
		public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
		public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
		public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);
		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, d) => h.OnPointerClick((PointerEventData)d);
		public static readonly EventFunction<IBeginDragHandler> beginDragHandler = (h, d) => h.OnBeginDrag((PointerEventData)d);
		public static readonly EventFunction<IDragHandler> dragHandler = (h, d) => h.OnDrag((PointerEventData)d);
		public static readonly EventFunction<IEndDragHandler> endDragHandler = (h, d) => h.OnEndDrag((PointerEventData)d);

		// Handlers on the object itself: components that are live (object active, behaviour enabled).
		static List<T> Handlers<T>(GameObject go)
		{
			List<T> list = new List<T>();
			if (go != null && go.activeInHierarchy)
				foreach (Component c in go.GetComponents<Component>())
					if (c is T h && c.Live)
						list.Add(h);
			return list;
		}

		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			List<T> handlers = Handlers<T>(target);
			foreach (T h in handlers)
				functor(h, eventData);
			return handlers.Count > 0;
		}

		public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
		{
			for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
				if (Handlers<T>(t.gameObject).Count > 0)
					return t.gameObject;
			return null;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			GameObject handler = GetEventHandler<T>(root);
			Execute(handler, eventData, callbackFunction);
			return handler;
		}
	}

	public enum EventTriggerType
	{
		PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, BeginDrag, EndDrag
	}

	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
		IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		/// <summary>
		/// This list starts null and stays null until assigned. Unity's getter creates an empty
		/// list on first read, so code that adds an entry straight away behaves differently here.
		/// </summary>
		public List<Entry> triggers { get; set; }

		void Run(EventTriggerType id, BaseEventData eventData)
		{
			if (triggers != null)
				foreach (Entry e in triggers.ToArray())
					if (e.eventID == id && e.callback != null)
						e.callback.Invoke(eventData);
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { Run(EventTriggerType.PointerEnter, eventData); }
		public virtual void OnPointerExit(PointerEventData eventData) { Run(EventTriggerType.PointerExit, eventData); }
		public virtual void OnPointerDown(PointerEventData eventData) { Run(EventTriggerType.PointerDown, eventData); }
		public virtual void OnPointerUp(PointerEventData eventData) { Run(EventTriggerType.PointerUp, eventData); }
		public virtual void OnPointerClick(PointerEventData eventData) { Run(EventTriggerType.PointerClick, eventData); }
		public virtual void OnBeginDrag(PointerEventData eventData) { Run(EventTriggerType.BeginDrag, eventData); }
		public virtual void OnDrag(PointerEventData eventData) { Run(EventTriggerType.Drag, eventData); }
		public virtual void OnEndDrag(PointerEventData eventData) { Run(EventTriggerType.EndDrag, eventData); }
	}

	// The host's single pointer: the player raycasts and presses, releases and drags through it.
	public static class EventSystemHost
	{
		static PointerEventData _pointer;

		// Screen-space corners of a rect: canvases are screen-space overlays, so its world x,y.
		static Vector3[] ScreenCorners(RectTransform rt)
		{
			Vector3[] c = new Vector3[4];
			rt.GetWorldCorners(c);
			return c;
		}

		static bool Inside(Vector3[] c, Vector2 p)
		{
			int pos = 0, neg = 0;
			for (int i = 0; i < 4; i++)
			{
				Vector3 a = c[i], b = c[(i + 1) % 4];
				float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
				if (cross > 0f) pos++;
				else if (cross < 0f) neg++;
			}
			return pos + neg > 0 && (pos == 0 || neg == 0);
		}

		// Hierarchy order as a path: root creation order, then sibling indices down to the object.
		static List<int> Order(Transform t)
		{
			List<int> path = new List<int>();
			for (; t.parent != null; t = t.parent)
				path.Insert(0, t.parent._children.IndexOf(t));
			path.Insert(0, t.gameObject.GetInstanceID());
			return path;
		}

		static bool IsAfter(List<int> a, List<int> b)
		{
			for (int i = 0; i < a.Count && i < b.Count; i++)
				if (a[i] != b[i])
					return a[i] > b[i];
			return a.Count > b.Count;
		}

		public static GameObject Raycast(Vector2 screenPos)
		{
			GameObject best = null;
			List<int> bestOrder = null;
			// The hit is chosen by hierarchy order alone, with roots compared by instance id.
			// Unity's raycaster sorts hits by canvas sorting order and graphic depth instead.
			foreach (Graphic g in Object.FindObjectsOfType<Graphic>())
			{
				if (!g.raycastTarget || !g.IsActive() || g.rectTransform == null || !CanvasGroup.Allow(g.transform, c => c.blocksRaycasts) || !Inside(ScreenCorners(g.rectTransform), screenPos))
					continue;
				List<int> order = Order(g.transform);
				if (best == null || IsAfter(order, bestOrder))
				{
					best = g.gameObject;
					bestOrder = order;
				}
			}
			return best;
		}

		static Vector2 Center(GameObject go)
		{
			RectTransform rt = go.transform as RectTransform;
			if (rt == null)
				return Vector2.zero;
			Vector3[] c = ScreenCorners(rt);
			return new Vector2((c[0].x + c[2].x) / 2f, (c[0].y + c[2].y) / 2f);
		}

		public static void Click(GameObject go)
		{
			if (go == null)
				return;
			Vector2 p = Center(go);
			PointerDown(go, p);
			PointerUp(go, p);
		}

		public static void PointerDown(GameObject go, Vector2 pos)
		{
			_pointer = null;
			if (go == null || !go.activeInHierarchy)
				return;
			PointerEventData d = new PointerEventData { position = pos, pressPosition = pos, eligibleForClick = true };
			d.pointerCurrentRaycast.gameObject = go;
			_pointer = d;
			d.pointerPress = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler) ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
			d.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
		}

		// Up goes to the pressed object; click too when released over that same click handler; then end of drag.
		public static void PointerUp(GameObject go, Vector2 pos)
		{
			PointerEventData d = _pointer;
			_pointer = null;
			if (d == null)
				return;
			d.delta = pos - d.position;
			d.position = pos;
			d.pointerCurrentRaycast.gameObject = go;
			ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
			GameObject clickHandler = go != null && go.activeInHierarchy ? ExecuteEvents.GetEventHandler<IPointerClickHandler>(go) : null;
			if (d.eligibleForClick && d.pointerPress != null && d.pointerPress == clickHandler)
				ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerClickHandler);
			d.pointerPress = null;
			// On release no drop event is sent here, whereas Unity raises IDropHandler on the
			// object under the pointer before ending the drag.
			if (d.dragging)
				ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
		}

		// Presses first unless this object is already pressed; a drag cancels the press's click, as Unity does.
		public static void BeginDrag(GameObject go, Vector2 pos)
		{
			if (_pointer == null || _pointer.pointerCurrentRaycast.gameObject != go)
				PointerDown(go, pos);
			PointerEventData d = _pointer;
			if (d == null || d.pointerDrag == null)
				return;
			d.dragging = true;
			ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.beginDragHandler);
			if (d.pointerPress != d.pointerDrag)
			{
				ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
				d.eligibleForClick = false;
				d.pointerPress = null;
			}
		}

		public static void DragTo(Vector2 pos)
		{
			PointerEventData d = _pointer;
			if (d == null)
				return;
			d.delta = pos - d.position;
			d.position = pos;
			// Moving the pointer only updates the raycast here. No enter or exit events are sent,
			// whereas Unity's input module raises them as the hovered object changes.
			d.pointerCurrentRaycast.gameObject = Raycast(pos);
			if (d.dragging)
				ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
		}

		public static void EndDrag(Vector2 pos)
		{
			if (_pointer == null)
				return;
			if (pos.x != _pointer.position.x || pos.y != _pointer.position.y)
				DragTo(pos);
			PointerUp(Raycast(pos), pos);
		}
	}
}
