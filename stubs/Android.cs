// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass): there is no Android here, so each call
// is only logged. Written for this project; no rendering/audio/physics engine.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string m_ClassName;
        public AndroidJavaObject(string className) { m_ClassName = className; }
        public void CallStatic(string methodName, params object[] args) =>
            Debug.Log("Android: " + m_ClassName + "." + methodName + "(" + string.Join(", ", args) + ")");
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
