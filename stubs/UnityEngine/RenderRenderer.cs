// Stand-in for the Unity engine: Renderer and its kinds (they hold their materials and flags; nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		// A renderer from the art carries one material; here it is a blank one.
		Material[] shared = { new Material() };

		public bool enabled { get; set; } = true;

		public int sortingOrder { get; set; }

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set
			{
				if (shared.Length == 0)
					shared = new Material[1];
				shared[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value != null ? (Material[])value.Clone() : new Material[0]; }
		}

		// As in Unity, reading material makes this renderer's own copy of its first shared material.
		public Material material
		{
			get
			{
				OwnCopy(0);
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < shared.Length; i++)
					OwnCopy(i);
				return (Material[])shared.Clone();
			}
			set { sharedMaterials = value; }
		}

		void OwnCopy(int index)
		{
			if (index >= shared.Length || shared[index] == null || ReferenceEquals(shared[index].copiedFor, this))
				return;
			Material copy = new Material(shared[index]);
			copy.name = shared[index].name + " (Instance)";
			copy.copiedFor = this;
			shared[index] = copy;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
	}
}
