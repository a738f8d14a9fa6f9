// Stands in for Unity's UnityEngine.Events (UnityEvent, UnityAction), UnityEngine.EventSystems (drag/pointer
// interfaces, PointerEventData), UnityEngine.UI (Selectable, Button, Toggle, Graphic, Image, ScrollRect, layout
// groups, AspectRatioFitter) and UnityEngine.Assertions. UI values are held as set; there is no layout pass.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> m_calls = new List<Delegate>();
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in m_calls.ToArray()) ((UnityAction<T0>)d)(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	[RequireComponent(typeof(RectTransform))]
	public class UIBehaviour : MonoBehaviour {}

	public class EventSystem : UIBehaviour {}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) {}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) {}
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}

	public interface IEventSystemHandler {}
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		/// <summary>
		/// Does nothing in this stub; Unity makes this object the EventSystem's current selection.
		/// </summary>
		public virtual void Select() {}
	}

	public class Button : Selectable {}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> {}
		bool m_isOn;
		public ToggleEvent onValueChanged = new ToggleEvent();

		/// <summary>Fires onValueChanged when the value changes.</summary>
		public bool isOn
		{
			get { return m_isOn; }
			set { if (m_isOn == value) return; m_isOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class MaskableGraphic : Graphic {}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1f;
	}

	public class ScrollRect : UIBehaviour
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> {}

		[SerializeField] private RectTransform m_Content;
		[SerializeField] private RectTransform m_Viewport;
		Vector2 m_normalizedPosition;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

		/// <summary>Held as set; a change fires onValueChanged.</summary>
		public Vector2 normalizedPosition
		{
			get { return m_normalizedPosition; }
			set
			{
				if (m_normalizedPosition.x == value.x && m_normalizedPosition.y == value.y) return;
				m_normalizedPosition = value;
				onValueChanged.Invoke(value);
			}
		}

		public float horizontalNormalizedPosition { get { return m_normalizedPosition.x; } set { normalizedPosition = new Vector2(value, m_normalizedPosition.y); } }
		public float verticalNormalizedPosition { get { return m_normalizedPosition.y; } set { normalizedPosition = new Vector2(m_normalizedPosition.x, value); } }
	}

	/// <summary>No layout pass: CalculateLayoutInput* run only when called.</summary>
	public class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
		protected RectTransform rectTransform { get { return transform as RectTransform; } }
		protected void SetDirty() {}
		/// <summary>
		/// These base bodies are empty. A subclass calling base gets no list of child rects, unlike
		/// Unity, whose base horizontal pass gathers the children to lay out.
		/// </summary>
		public virtual void CalculateLayoutInputHorizontal() {}
		public virtual void CalculateLayoutInputVertical() {}
	}

	public class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup {}
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup {}

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 spacing { get; set; }
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public float aspectRatio { get; set; } = 1f;
	}
}

namespace UnityEngine.Assertions
{
	// No members: src only has the using, and a namespace needs a type to exist in the assembly.
	public static class Assert {}
}
