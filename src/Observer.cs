using System;
using System.Collections.Generic;
using UnityEngine;

namespace Observer
{
	/// <summary>
	/// Listener registry: a component registers a callback for an event, and PostEvent calls every
	/// listener of that event with its sender.
	/// </summary>
	public static class EventDispatcher
	{
		static readonly Dictionary<EventID, Action<Component, object>> _listeners = new Dictionary<EventID, Action<Component, object>>();

		public static void RegisterListener(this Component listener, EventID id, Action<Component, object> callback)
		{
			_listeners.TryGetValue(id, out var callbacks);
			_listeners[id] = callbacks + callback;
		}

		public static void RemoveListener(this Component listener, EventID id, Action<Component, object> callback)
		{
			if (_listeners.TryGetValue(id, out var callbacks))
			{
				_listeners[id] = callbacks - callback;
			}
		}

		public static void PostEvent(this Component sender, EventID id)
		{
			if (_listeners.TryGetValue(id, out var callbacks))
			{
				callbacks?.Invoke(sender, null);
			}
		}
	}
}
