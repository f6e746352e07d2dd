// Replacement for the Lean Touch asset: the finger, pinch, centre, dampening and camera helpers that
// FingerCtrl calls, worked out from the engine stand-in's touches.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Lean.Touch
{
	public class LeanFinger
	{
		public Vector2 ScreenPosition, LastScreenPosition;
	}

	public class LeanFingerFilter
	{
		/// <summary>
		/// Every finger here is on the canvas, so none is left out for starting over the GUI.
		/// </summary>
		public LeanFingerFilter(bool ignoreStartedOverGui)
		{
		}

		/// <summary>
		/// There are no selectables to require, so any finger counts.
		/// </summary>
		public void UpdateRequiredSelectable(GameObject gameObject)
		{
		}

		public List<LeanFinger> GetFingers(bool ignoreUpFingers)
		{
			return Input.touches.Where(t => !ignoreUpFingers || t.phase != TouchPhase.Ended)
				.Select(t => new LeanFinger { ScreenPosition = t.position, LastScreenPosition = t.position - t.deltaPosition }).ToList();
		}
	}

	public static class LeanGesture
	{
		public static Vector2 GetScreenCenter(List<LeanFinger> fingers) => Center(fingers.Select(f => f.ScreenPosition).ToList());

		/// <summary>
		/// How much the fingers' spread changed since the last frame; 1 with fewer than two fingers.
		/// </summary>
		public static float GetPinchScale(List<LeanFinger> fingers)
		{
			if (fingers.Count < 2)
			{
				return 1;
			}
			var last = Spread(fingers.Select(f => f.LastScreenPosition).ToList());
			return last > 0 ? Spread(fingers.Select(f => f.ScreenPosition).ToList()) / last : 1;
		}

		static Vector2 Center(List<Vector2> points) => points.Aggregate(new Vector2(0, 0), (sum, p) => sum + p) * (1f / Math.Max(1, points.Count));

		static float Spread(List<Vector2> points)
		{
			var center = Center(points);
			return points.Average(p => (float)Math.Sqrt((p.x - center.x) * (p.x - center.x) + (p.y - center.y) * (p.y - center.y)));
		}
	}

	public static class LeanTouch
	{
		/// <summary>
		/// The share of the remaining change to apply this frame; a negative dampening applies it all.
		/// </summary>
		public static float GetDampenFactor(float dampening, float deltaTime) => dampening < 0 ? 1 : 1 - (float)Math.Exp(-dampening * deltaTime);

		public static Camera GetCamera(Camera camera, GameObject gameObject) => camera != null ? camera : Camera.main;
	}
}
