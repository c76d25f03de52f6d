// Stand-in for the Unity engine: Texture (no pixels; a name and a size).
namespace UnityEngine
{
	public class Texture : Object
	{
		protected int textureWidth;
		protected int textureHeight;

		protected Texture()
		{
		}

		public virtual int width { get { return textureWidth; } set { textureWidth = value; } }
		public virtual int height { get { return textureHeight; } set { textureHeight = value; } }
	}
}
