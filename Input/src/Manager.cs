#region Using Directives

using System.Collections.Generic;
using Core;
using Core.Utility;
using UnityEngine;

#endregion

namespace Input
{
	/// <summary>
	///     Invoked when the input event occurs.
	/// </summary>
	public delegate void InputCallback(InputAction action);

	/// <summary>
	///     Invoked when a movement intent occurs.
	/// </summary>
	public delegate void MovementInputCallback(Vector2 direction, float strength);

	/// <summary>
	///     Handles querying the Unity input manager and sending / receiving input events.
	/// </summary>
	public class Manager : MonoBehaviour, IUpdatable
	{
		private const string MovementHorizontalName = "Horizontal";
		private const string MovementVerticalName = "Vertical";

		// Ouya inputs: PC
		private const string MovementHorizontalNameOuya = "Joy1 Axis 1";
		private const string MovementVerticalNameOuya = "Joy1 Axis 2";

		/// <summary>
		/// One instance per scene, and the static binding methods all go through it.
		/// </summary>
		private static Manager instance;
		private Dictionary<string, List<Listener>> listeners;
		private List<InputEvent> bufferedEvents;
		private Vector2 lastMoveDirection;
		private List<MovementListener> movementListeners;

		/// <summary>
		///     Reports the input layer that will currently get input events.
		/// </summary>
		public static Layer CurrentLayer { get; set; }

		public int UpdateOrder
		{
			// Calling this getter always throws.
			get
			{
				throw new System.InvalidOperationException();
			}
		}

		public int StartOrder
		{
			// Calling this getter always throws.
			get
			{
				throw new System.InvalidOperationException();
			}
		}

		/// <inheritdoc />
		public void LateTick()
		{
			// Calling this method always throws.
			throw new System.InvalidOperationException();
		}

		/// <inheritdoc />
		public void Initialize()
		{
			// Calling this method always throws.
			throw new System.InvalidOperationException();
		}

		/// <inheritdoc />
		public void Cleanup()
		{
			// Calling this method always throws.
			throw new System.InvalidOperationException();
		}

		/// <summary>
		///     Binds a callback to an input event.
		/// </summary>
		public static void Bind(string inputName, InputCallback callback)
		{
			// Layer.All makes the callback fire under any active layer except None.
			Bind(inputName, callback, Layer.All);
		}

		/// <summary>
		///     Binds a callback to an input event.
		/// </summary>
		public static void Bind(string inputName, InputCallback callback, Layer layer)
		{
			if (instance == null)
			{
				throw new System.InvalidOperationException("No input manager exists in the scene.");
			}

			if (string.IsNullOrEmpty(inputName))
			{
				throw new System.ArgumentException("inputName is null or empty.", "inputName");
			}

			if (callback == null)
			{
				throw new System.ArgumentNullException("callback", "callback is null.");
			}

			instance.AddListener(inputName, new Listener(callback, layer));
		}

		/// <summary>
		///     Binds a listener to movement inputs.
		/// </summary>
		public static void BindMovement(MovementInputCallback callback)
		{
			// Layer.All makes the callback fire under any active layer except None.
			BindMovement(callback, Layer.All);
		}

		/// <summary>
		///     Binds a listener to movement inputs.
		/// </summary>
		public static void BindMovement(MovementInputCallback callback, Layer layer)
		{
			if (instance == null)
			{
				throw new System.InvalidOperationException("No input manager exists in the scene.");
			}

			if (callback == null)
			{
				throw new System.ArgumentNullException("callback", "callback is null.");
			}

			instance.movementListeners.Add(new MovementListener(callback, layer));
		}

		/// <summary>
		///     Unbinds a callback;
		/// </summary>
		public static void Unbind(string inputName, InputCallback callback)
		{
			if (instance == null)
			{
				throw new System.InvalidOperationException("No input manager exists in the scene.");
			}

			List<Listener> eventListeners;
			if (instance.listeners.TryGetValue(inputName, out eventListeners))
			{
				for (int i = 0; i < eventListeners.Count; i++)
				{
					if (eventListeners[i].Callback == callback)
					{
						// Only the first matching entry is removed, so a callback bound twice
						// needs two Unbind calls. The emptied list keeps its key, so the button is
						// still polled.
						eventListeners.RemoveAt(i);
						return;
					}
				}
			}
		}

		/// <summary>
		///     Unbinds a movement callback.
		/// </summary>
		public static void UnbindMovement(MovementInputCallback callback)
		{
			if (instance == null)
			{
				throw new System.InvalidOperationException("No input manager exists in the scene.");
			}

			for (int i = 0; i < instance.movementListeners.Count; i++)
			{
				if (instance.movementListeners[i].Callback == callback)
				{
					// Only the first matching entry is removed, so a callback bound twice needs
					// two calls.
					instance.movementListeners.RemoveAt(i);
					return;
				}
			}
		}

		/// <summary>
		/// Initializes the Input Manager.
		/// </summary>
		private void Start()
		{
			// Bind and BindMovement throw until this Start has set the instance, so callers must
			// bind after it runs.
			Components.ShowErrorOnMultipleInstances(this);
			UpdateManager.Input = this;
			instance = this;
			listeners = new Dictionary<string, List<Listener>>();
			bufferedEvents = new List<InputEvent>();
			movementListeners = new List<MovementListener>();

			// Only Game-layer or All-layer listeners respond until CurrentLayer is changed.
			CurrentLayer = Layer.Game;
		}

		private void OnDisable()
		{
		}

		/// <summary>
		///     Gets Unity input to run through the manager.
		/// </summary>
		private void Update()
		{
			// First, test for events.
			foreach (var pair in listeners)
			{
				// Only one action is reported per button per frame, so the press frame gives
				// Pressed and not Hold. Every key must be a button defined in Unity's input
				// settings.
				if (UnityEngine.Input.GetButtonDown(pair.Key))
				{
					bufferedEvents.Add(new InputEvent(pair.Key, InputAction.Pressed));
				}
				else if (UnityEngine.Input.GetButtonUp(pair.Key))
				{
					bufferedEvents.Add(new InputEvent(pair.Key, InputAction.Released));
				}
				else if (UnityEngine.Input.GetButton(pair.Key))
				{
					bufferedEvents.Add(new InputEvent(pair.Key, InputAction.Hold));
				}
			}

			// Cleared every frame so that no input reports a zero vector rather than the previous
			// direction.
			lastMoveDirection = Vector2.zero;
			{
				float horizontalIntent;
				float verticalIntent;
				// In the editor the standard Horizontal and Vertical axes are always used.
				if (!IsOuya.WellIsIt || Application.isEditor)
				{
					horizontalIntent = UnityEngine.Input.GetAxisRaw(MovementHorizontalName);
					verticalIntent = UnityEngine.Input.GetAxisRaw(MovementVerticalName);
				}
				else
				{
					horizontalIntent = UnityEngine.Input.GetAxisRaw(MovementHorizontalNameOuya);
					verticalIntent = UnityEngine.Input.GetAxisRaw(MovementVerticalNameOuya);
				}

				// Joystick button inputs.
				if (UnityEngine.Input.GetKey(KeyCode.Joystick1Button8))
				{
					// Pad buttons override the analog vertical axis for this frame.
					verticalIntent = 1.0f;
				}
				else if (UnityEngine.Input.GetKey(KeyCode.Joystick1Button9))
				{
					verticalIntent = -1.0f;
				}

				// Right input takes priority over left.
				if (UnityEngine.Input.GetKey(KeyCode.Joystick1Button10))
				{
					horizontalIntent = -1.0f;
				}

				// Checked after the left button, so with both held the value ends at 1.
				if (UnityEngine.Input.GetKey(KeyCode.Joystick1Button11))
				{
					horizontalIntent = 1.0f;
				}

				// Store last movement value.
				if (horizontalIntent > 0.0f)
				{
					lastMoveDirection.x = 1.0f;
				}
				else if (horizontalIntent < 0.0f)
				{
					lastMoveDirection.x = -1.0f;
				}

				// The vertical sign is inverted: an axis value of +0.3 gives y = -1, and -0.3
				// gives y = 1.
				if (verticalIntent > 0.0f)
				{
					lastMoveDirection.y = -1.0f;
				}
				else if (verticalIntent < 0.0f)
				{
					lastMoveDirection.y = 1.0f;
				}
			}
		}

		/// <inheritdoc />
		public void Tick()
		{
			// Dispatch happens here, after Update has buffered this frame's button events and
			// movement.
			SendCallbacks();
		}

		/// <summary>
		///     Resets the buffered events, freeing up the manager to reset for
		///     loading a room (events to load the team will start to arrive).
		/// </summary>
		public static void Reset()
		{
			// Drops events that Update buffered but Tick has not yet dispatched.
			instance.bufferedEvents.Clear();
		}

		/// <summary>
		///     Sends callbacks for recent input events to the appropriate handlers.
		/// </summary>
		private void SendCallbacks()
		{
			// Queue callbacks for after we're done checking for input 
			// events, so new binds wait until next frame.
			List<TriggeredEvent> queuedEvents = new List<TriggeredEvent>(bufferedEvents.Count);

			foreach (var inputEvent in bufferedEvents)
			{
				// Safe only because Update buffers events for keys already in the dictionary, and
				// Unbind empties a list but never removes its key.
				var eventListeners = listeners[inputEvent.Event];

				foreach (var listener in eventListeners)
				{
					// Flags overlap test: a listener on Layer.All (-1) matches any nonzero layer,
					// and a CurrentLayer of None reaches no listener.
					if ((listener.Layer & CurrentLayer) != Layer.None)
					{
						queuedEvents.Add(new TriggeredEvent(inputEvent.Action, listener.Callback));
					}
				}
			}

			// Clear buffered events, in case we load a new room and the buffer needs to get cleared.
			bufferedEvents.Clear();

			// Callbacks run from a snapshot, so a callback may Bind or Unbind without changing the
			// lists being enumerated.
			foreach (var queued in queuedEvents)
			{
				queued.Target(queued.Action);
			}

			// Send movement callback.
			List<MovementInputCallback> movementEvents = new List<MovementInputCallback>();
			foreach (MovementListener listener in movementListeners)
			{
				if ((listener.Layer & CurrentLayer) != Layer.None)
				{
					movementEvents.Add(listener.Callback);
				}
			}

			foreach (MovementInputCallback callback in movementEvents)
			{
				// We aren't cross-validating controllers, so it's possible they are all zero.
				callback(lastMoveDirection, 1.0f);
			}
		}

		/// <summary>
		///     Add a new listener for the given event.
		/// </summary>
		private void AddListener(string inputName, Listener listener)
		{
			List<Listener> eventListeners;
			if (!listeners.TryGetValue(inputName, out eventListeners))
			{
				// Add a new list.
				eventListeners = new List<Listener>();
				// A new name is polled by Update from the next frame on.
				listeners.Add(inputName, eventListeners);
			}

			eventListeners.Add(listener);
		}

		/// <summary>
		///     Helper structure to hold a reference to an input event and the
		///     action that triggered the event.
		/// </summary>
		private struct InputEvent
		{
			public string Event;
			public InputAction Action;

			/// <summary>
			///     Creates a new container for a buffered event.
			/// </summary>
			public InputEvent(string inputEvent, InputAction action)
			{
				Event = inputEvent;
				Action = action;
			}
		}

		/// <summary>
		///     Callbacks that use buttons.
		/// </summary>
		private struct Listener
		{
			public InputCallback Callback;
			public Layer Layer;

			public Listener(InputCallback target, Layer layer)
			{
				Callback = target;
				Layer = layer;
			}
		}

		/// <summary>
		///     Callbacks that pass along a direction vector.
		/// </summary>
		private struct MovementListener
		{
			public MovementInputCallback Callback;
			public Layer Layer;

			public MovementListener(MovementInputCallback target, Layer layer)
			{
				Callback = target;
				Layer = layer;
			}
		}

		/// <summary>
		///     Structure to store an event that was triggered.
		/// </summary>
		private struct TriggeredEvent
		{
			public InputAction Action;
			public InputCallback Target;

			/// <summary>
			///     Creates a new container for a newly fired event.
			/// </summary>
			public TriggeredEvent(InputAction action, InputCallback target)
			{
				Action = action;
				Target = target;
			}
		}
	}
}
