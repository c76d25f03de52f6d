// Stand-in for the Unity engine: AndroidJavaObject and AndroidJavaClass. There is no Android here: calls do nothing and answer nothing.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		protected readonly string className;

		protected AndroidJavaObject(string className)
		{
			this.className = className;
		}

		public void Call(string methodName, params object[] args)
		{
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return default(T);
		}

		// A Java object asked for is a blank one that does nothing; any other type is its default.
		public T GetStatic<T>(string fieldName)
		{
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(className + "." + fieldName);
			return default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
