// Stand-in for Unity's UI, UnityEvents and event system, plain: the members the game's scripts call, and the
// input module that turns the host's touches into pointer events on the handler under the point, through
// RaycastAll, as Unity's would.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public class UnityEvent
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);

		public void Invoke()
		{
			foreach (var call in listeners.ToList())
			{
				try
				{
					call();
				}
				catch (Exception e)
				{
					Debug.LogError(e);
				}
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		float fill = 1;

		public float fillAmount
		{
			get => fill;
			set => fill = Mathf.Clamp(value, 0, 1);
		}

		/// <summary>
		/// The size comes from the sprite's art, which is blank here.
		/// </summary>
		public void SetNativeSize()
		{
		}
	}

	public class Button : Behaviour
	{
		public UnityEvent onClick = new UnityEvent();
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public interface IPointerDownHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IDragHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current;
		readonly Dictionary<int, GameObject> pressed = new Dictionary<int, GameObject>();

		void Awake() => current = this;

		/// <summary>
		/// The active objects whose rect holds the point, topmost first.
		/// </summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			raycastResults.AddRange(Engine.Active().Reverse().Where(g => g.transform is RectTransform rect && rect.Contains(eventData.position)).Select(g => new RaycastResult { gameObject = g }));
		}

		/// <summary>
		/// A touch's down goes to the topmost object under it, or the nearest parent that handles it; its
		/// moves and its up go to the same object.
		/// </summary>
		void Update()
		{
			foreach (var touch in Input.touches)
			{
				var eventData = new PointerEventData { position = touch.position };
				if (touch.phase == TouchPhase.Began)
				{
					var hits = new List<RaycastResult>();
					RaycastAll(eventData, hits);
					pressed[touch.fingerId] = hits.FirstOrDefault().gameObject;
					pressed[touch.fingerId]?.transform.GetComponentInParent<IPointerDownHandler>()?.OnPointerDown(eventData);
				}
				else if (pressed.TryGetValue(touch.fingerId, out var target) && target != null)
				{
					if (touch.phase == TouchPhase.Moved)
					{
						target.transform.GetComponentInParent<IDragHandler>()?.OnDrag(eventData);
					}
					else if (touch.phase == TouchPhase.Ended)
					{
						pressed.Remove(touch.fingerId);
						target.transform.GetComponentInParent<IPointerUpHandler>()?.OnPointerUp(eventData);
					}
				}
			}
		}
	}
}
