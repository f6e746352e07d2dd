/*
 * Handles pointer input on the zoomable level picture. A one-finger drag pans it, a pinch zooms it
 * between 1x and 2x around the fingers' center, and a release that was not a drag is resolved
 * against the AnswerPicker targets under the pointer. OnPointerDown starts a gesture, and Update
 * applies the pinch while the finger stays down. Every call to CheckClampPosition keeps the
 * picture inside _parentBoder and marks the gesture as a drag. On release the tap is ignored while
 * GameMgr blocks ticks; it counts as right on an armed picker, and otherwise it places a pooled
 * wrong tick and notifies GameMgr.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace BrainMaster
{
	public class FingerCtrl : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
	{
		public Lean.Touch.LeanFingerFilter Use = new Lean.Touch.LeanFingerFilter(true);
		public float Sensitivity = 1.0f;
		public float Dampening = -1.0f;
		protected Vector2 Offset;
		public Camera Camera;
		public bool Relative;

		/// <summary>
		/// Holds position shift from pinching that has not been applied yet; Update releases it
		/// over several frames.
		/// </summary>
		[HideInInspector] [SerializeField] private Vector3 remainingScale;
		private void Awake()
		{
			Use.UpdateRequiredSelectable(gameObject);
			_myRect = GetComponent<RectTransform>();
			// Forced on, so zooming keeps the pinch center fixed on screen whatever the inspector
			// says.
			Relative = true;
		}

		bool _isTouch;
		bool _isDrag;
		[SerializeField] RectTransform _parentBoder;
		RectTransform _myRect;
		void Update()
		{
			if(_isTouch)
			{
				// The position before the pinch, used to spread the zoom's shift across frames.
				var prePosition = transform.localPosition;

				// Get the fingers we want to use
				var fingers = Use.GetFingers(false);

				// Calculate the scaling of all the selected fingers
				var pinchScale = Lean.Touch.LeanGesture.GetPinchScale(fingers);
				if (pinchScale != 1.0f)
				{
					// Perform the scaling
					pinchScale = Mathf.Clamp(Mathf.Pow(pinchScale, Sensitivity), 1 / transform.localScale.x, 2 / transform.localScale.x);
					// The clamp to [1/scale, 2/scale] keeps the product within [1, 2]. At scale
					// 1.5, a raw pinch of 2 is cut to 1.333, giving exactly 2.
					transform.localScale *= pinchScale;
					// These checks snap the scale back into range when the multiply drifts from
					// rounding.
					if(transform.localScale.x < 1)
					{
						transform.localScale = Vector3.one;
					}
					if(transform.localScale.x > 2)
					{
						transform.localScale = Vector3.one * 2;
					}
					// Relative zoom?
					if (Relative == true)
					{
						// Get the fingers screen center point
						var pinchScreenCenter = Lean.Touch.LeanGesture.GetScreenCenter(fingers);

						// UI elements are moved through the canvas camera, and other transforms
						// through the scene camera.
						if (transform is RectTransform)
						{
							// Make it relative to this rectTransform
							TranslateUI(pinchScale, pinchScreenCenter);
						}
						else
						{
							// Make it relative to screen position
							Translate(pinchScale, pinchScreenCenter);
						}
					}
					CheckClampPosition();
					// Whatever the pinch and the clamp moved this frame is banked here and undone
					// below, so it can be released gradually.
					remainingScale += transform.localPosition - prePosition;

				}

				var factor = Lean.Touch.LeanTouch.GetDampenFactor(Dampening, Time.deltaTime);
				var newScale = Vector3.Lerp(remainingScale, Vector3.zero, factor);

				// Only a fraction of the banked shift is applied each frame. With 40 units banked
				// and a factor of 0.5, newScale is 20, so the picture moves 20 and 20 stay banked.
				transform.localPosition = prePosition + remainingScale - newScale;
				remainingScale = newScale;
			}
		}
		
		public void OnDrag(PointerEventData eventData)
		{
			// Drags with two or more touches are ignored so that a pinch does not also pan the
			// picture.
			if (Input.touchCount > 1)
			{
				return;
			}
			// The Offset taken in OnPointerDown keeps the grabbed point under the finger instead
			// of snapping the pivot to it.
			transform.position = (Vector2)Camera.main.ScreenToWorldPoint(eventData.position) - Offset;
			CheckClampPosition();
		}

		void CheckClampPosition()
		{
			// The allowed range is the scaled rect's overhang past the border, so zooming in
			// widens it; a 10-unit margin is kept on each side.
			Vector3 minPosition = _myRect.rect.min * transform.localScale - _parentBoder.rect.min;
			Vector3 maxPosition = _myRect.rect.max * transform.localScale - _parentBoder.rect.max;

			var pos = _myRect.localPosition;
			pos.x = Mathf.Clamp(_myRect.localPosition.x, minPosition.x + 10, maxPosition.x - 10);
			pos.y = Mathf.Clamp(_myRect.localPosition.y, minPosition.y + 10, maxPosition.y - 10);
			_myRect.anchoredPosition = pos;

			// Every pan and pinch passes through here, so the release that follows is not treated
			// as a tap.
			_isDrag = true;
		}
		public void OnPointerDown(PointerEventData eventData)
		{
			Offset = (Vector2)Camera.main.ScreenToWorldPoint(eventData.position) - (Vector2)transform.position;
			_isTouch = true;
			_isDrag = false;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			_isTouch = false;
			// Taps are ignored for one second after a wrong tap; see GameMgr.CanTick.
			if(!GameMgr.Instance.CanTick())
			{
				return;
			}
			if(!_isDrag)
			{
				var answer = GetRaycastLine<AnswerPicker>(eventData);
				// A picker that is not armed, because it is already answered or not yet current,
				// counts as a wrong tap.
				if(answer == null || !answer.IsQuestion)
				{
					var tick = PoolMgr.Instance.GetObject(ObjectType.TICK_WRONG);
					tick.SetActive(true);
					// The world position is set before parenting, and SetParent keeps it, so the
					// mark stays on the tapped spot as the picture moves.
					tick.transform.position = (Vector2)Camera.main.ScreenToWorldPoint(eventData.position);
					tick.transform.SetParent(transform);
					tick.GetComponent<Animator>().SetTrigger("wrong");
					StartCoroutine(IETakeOffTickWrong(tick));
					GameMgr.Instance?.AnimTickWrong();
					SoundMgr.Instance?.PlaySound(SoundType.WRONG);
				}
				else
				{
					answer.UserPicker();
					SoundMgr.Instance?.PlaySound(SoundType.RIGHT);
				}
				
			}
		}

		/// <summary>
		/// Returns the first hit carrying T in RaycastAll's order, which lists the topmost hit
		/// first, or null if no hit has one.
		/// </summary>
		protected T GetRaycastLine<T>(PointerEventData eventData) where T : AnswerPicker
		{
			var results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, results);

			if (results.Count > 0)
			{
				for (int i = 0; i < results.Count; i++)
				{
					var answerPicker = results[i].gameObject.GetComponent<T>();
					if (answerPicker != null)
					{
						return answerPicker;
					}
				}
			}
			return null;
		}

		IEnumerator IETakeOffTickWrong(GameObject tick)
		{
			yield return new WaitForSeconds(1f);
			PoolMgr.Instance?.TakePools(tick);
		}

		protected virtual void TranslateUI(float pinchScale, Vector2 pinchScreenCenter)
		{
			var camera = Camera;

			if (camera == null)
			{
				// With no camera set, a non-overlay canvas supplies its worldCamera; an overlay
				// canvas leaves it null, which RectTransformUtility treats as screen space.
				var canvas = transform.GetComponentInParent<Canvas>();

				if (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay)
				{
					camera = canvas.worldCamera;
				}
			}

			var screenPosition = RectTransformUtility.WorldToScreenPoint(camera, transform.position);

			// The element is pushed away from the pinch center by the scale, then mapped back into
			// the parent rect. For example, a center x of 500, an element x of 600 and a pinch of
			// 1.2 give x 620.
			screenPosition.x = pinchScreenCenter.x + (screenPosition.x - pinchScreenCenter.x) * pinchScale;
			screenPosition.y = pinchScreenCenter.y + (screenPosition.y - pinchScreenCenter.y) * pinchScale;

			var worldPosition = default(Vector3);

			if (RectTransformUtility.ScreenPointToWorldPointInRectangle(transform.parent as RectTransform, screenPosition, camera, out worldPosition) == true)
			{
				transform.position = worldPosition;
			}
		}

		/// <summary>
		/// Applies the same scaling around the center to non-UI transforms, using the camera that
		/// LeanTouch.GetCamera resolves.
		/// </summary>
		protected virtual void Translate(float pinchScale, Vector2 screenCenter)
		{
			var camera = Lean.Touch.LeanTouch.GetCamera(Camera, gameObject);

			if (camera != null)
			{
				var screenPosition = camera.WorldToScreenPoint(transform.position);

				screenPosition.x = screenCenter.x + (screenPosition.x - screenCenter.x) * pinchScale;
				screenPosition.y = screenCenter.y + (screenPosition.y - screenCenter.y) * pinchScale;

				transform.position = camera.ScreenToWorldPoint(screenPosition);
			}
			else
			{
				Debug.LogError("Failed to find camera. Either tag your cameras MainCamera, or set one in this component.", this);
			}
		}
	}
}
