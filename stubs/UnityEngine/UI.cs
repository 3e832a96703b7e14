// Stands in for Unity's UI: events, the event system, canvas groups, rect transforms and the UI components (state only, nothing drawn).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] List<Delegate> calls;
		protected List<Delegate> Calls => calls ??= new List<Delegate>();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		/// <summary>
		/// Listeners can only be added in this stub, while Unity's events also offer RemoveListener
		/// and RemoveAllListeners.
		/// </summary>
		public void AddListener(UnityAction call) => Calls.Add(call);
		public void Invoke() { foreach (UnityAction a in Calls.ToArray()) a(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) => Calls.Add(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current
		{
			get
			{
				foreach (EventSystem e in FindObjectsOfType(typeof(EventSystem)))
					if (e.isActiveAndEnabled) return e;
				return null;
			}
		}
		/// <summary>
		/// Both overloads answer from one engine flag and ignore pointerId, unlike Unity, which
		/// checks the given pointer.
		/// </summary>
		public bool IsPointerOverGameObject() => StandIn.Engine.PointerOverUI;
		public bool IsPointerOverGameObject(int pointerId) => StandIn.Engine.PointerOverUI;
	}
}

namespace UnityEngine
{
	public class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool blocksRaycasts = true;
	}

	public class RectTransform : Transform { }

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 origin, dir;
			if (cam == null) { origin = new Vector3(screenPoint.x, screenPoint.y, -100f); dir = Vector3.forward; }
			else { origin = cam.transform.position; dir = (cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 1f)) - origin).normalized; }
			Vector3 normal = rect.rotation * Vector3.back;
			float denom = Vector3.Dot(dir, normal);
			if (Mathf.Abs(denom) < 1E-06f) return false;
			float t = Vector3.Dot(rect.position - origin, normal) / denom;
			if (t < 0f) return false;
			localPoint = rect.InverseTransformPoint(origin + dir * t);
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = Color.white;
		public virtual Color color { get => m_Color; set => m_Color = value; }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] Graphic m_TargetGraphic;
		public bool interactable = true;
		public Graphic targetGraphic => m_TargetGraphic ??= GetComponent<Graphic>();
		public Image image => targetGraphic as Image;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick => m_OnClick;
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[SerializeField] string m_Text = "";
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		public OnChangeEvent onValueChanged => m_OnValueChanged;
		public string text
		{
			get => m_Text;
			set
			{
				value ??= "";
				if (m_Text == value) return;
				m_Text = value;
				m_OnValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		[SerializeField] float m_Value;
		public float minValue = 0f, maxValue = 1f;
		/// <summary>
		/// Clamps but raises no event, while Unity's Slider also invokes onValueChanged when the
		/// value changes.
		/// </summary>
		public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, minValue, maxValue); }
	}
}
