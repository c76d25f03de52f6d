// Stand-in for the Unity engine: Component and Behaviour.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public class Component : Object
	{
		internal GameObject owner;
		internal bool awoken;         // Awake has run
		internal bool started;        // Start has run (or was skipped); Update may run
		internal bool enabledState;   // OnEnable has run and OnDisable has not: active and enabled
		internal bool filled;         // placeholder fields already filled
		internal MessageSet messages;

		public GameObject gameObject { get { return owner; } }

		public Transform transform { get { return ReferenceEquals(owner, null) ? null : owner.transform; } }

		public override string name
		{
			get { return ReferenceEquals(owner, null) ? base.name : owner.name; }
			set
			{
				if (ReferenceEquals(owner, null))
					base.name = value;
				else
					owner.name = value;
			}
		}

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { owner.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { owner.SendMessage(methodName, options); }

		// Whether messages like Update reach this component: Behaviours when enabled, other components always.
		internal virtual bool IsEnabledFlag { get { return true; } }
	}

	public class Behaviour : Component
	{
		bool enabledFlag = true;

		public bool enabled
		{
			get { return enabledFlag; }
			set
			{
				if (enabledFlag == value)
					return;
				enabledFlag = value;
				Engine.EnabledChanged(this);
			}
		}

		internal override bool IsEnabledFlag { get { return enabledFlag; } }

		/// <summary>
		/// Sets the flag without the OnEnable or OnDisable that the public setter triggers; Unity's
		/// Behaviour has no such member.
		/// </summary>
		internal void SetEnabledSilently(bool value) { enabledFlag = value; }

		public bool isActiveAndEnabled
		{
			get { return enabledFlag && !ReferenceEquals(owner, null) && owner.activeInHierarchy; }
		}
	}
}
