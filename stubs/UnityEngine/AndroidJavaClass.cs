// Stand-in for the Unity engine: a Java class of the device (not available here; static calls answer the default).
namespace UnityEngine
{
    public class AndroidJavaClass : System.IDisposable
    {
        public AndroidJavaClass(string className) { }

        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public void Dispose() { }
    }
}
