// Stand-in for the Unity engine: Transform (place, rotation and scale; parent and children).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		internal Transform parentTransform;

		Vector3 m_LocalPosition = Vector3.zero;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalRotation.eulerAngles; }
			set { m_LocalRotation = Quaternion.Euler(value); }
		}

		public Vector3 position
		{
			get { return ReferenceEquals(parentTransform, null) ? m_LocalPosition : parentTransform.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = ReferenceEquals(parentTransform, null) ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return ReferenceEquals(parentTransform, null) ? m_LocalRotation : parentTransform.rotation * m_LocalRotation; }
			set { m_LocalRotation = ReferenceEquals(parentTransform, null) ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get
			{
				if (ReferenceEquals(parentTransform, null))
					return m_LocalScale;
				// The scales are multiplied axis by axis and rotation is ignored; Unity's
				// lossyScale accounts for parent rotations, so the two differ under a rotated
				// parent with non-uniform scale.
				Vector3 p = parentTransform.lossyScale;
				return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
			}
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			return position + rotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
		}

		static float Div(float a, float b)
		{
			return b == 0f ? 0f : a / b;
		}

		public Transform parent
		{
			get { return parentTransform; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (!ReferenceEquals(t.parentTransform, null))
					t = t.parentTransform;
				return t;
			}
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (ReferenceEquals(newParent, parentTransform))
				return;
			for (Transform t = newParent; !ReferenceEquals(t, null); t = t.parentTransform)
				if (ReferenceEquals(t, this))
				{
					Debug.LogError("SetParent: " + name + " cannot be its own ancestor");
					return;
				}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			GameObject go = owner;
			bool before = go.activeInHierarchy;

			if (ReferenceEquals(parentTransform, null))
				Engine.RemoveRoot(go);
			else
				Engine.RemoveRef(parentTransform.children, this);
			parentTransform = newParent;
			if (ReferenceEquals(newParent, null))
				Engine.AddRoot(go);
			else
				newParent.children.Add(this);

			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				if (ReferenceEquals(newParent, null))
					m_LocalScale = worldScale;
				else
				{
					Vector3 p = newParent.lossyScale;
					m_LocalScale = new Vector3(Div(worldScale.x, p.x), Div(worldScale.y, p.y), Div(worldScale.z, p.z));
				}
			}

			bool after = go.activeInHierarchy;
			if (before != after)
				Engine.ActivationChanged(go, after);
		}

		// A direct child by name, or a path of names separated by '/'. On a placeholder a missing
		// child is made blank.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0)
					continue;
				Transform next = null;
				foreach (Transform child in t.children)
					if (child.owner.name == part && !child.destroyed)
					{
						next = child;
						break;
					}
				if (next == null)
				{
					if (!t.owner.isPlaceholder)
						return null;
					next = Placeholders.BlankChild(t.owner, part, t.owner.fillDepth).transform;
				}
				t = next;
			}
			return t;
		}

		public IEnumerator GetEnumerator()
		{
			// The stub iterates over a copy of the children taken when the loop starts; Unity's
			// enumerator reads the live child list by index, so it sees children added or removed
			// during the loop.
			return new List<Transform>(children).GetEnumerator();
		}
	}
}

namespace UnityEngine
{
	// The UI layout transform (only cast to by the game; objects here carry plain Transforms).
	public sealed class RectTransform : Transform
	{
		internal RectTransform() { }
	}
}
