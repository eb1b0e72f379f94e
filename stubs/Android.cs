// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass): there is no Android here, so each call
// is only recorded and logged. Written for this project; no rendering/audio/physics engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<string> Calls = new();
        protected readonly string m_ClassName;
        public AndroidJavaObject(string className) { m_ClassName = className; }
        public void CallStatic(string methodName, params object[] args)
        {
            string call = m_ClassName + "." + methodName + "(" + string.Join(", ", args) + ")";
            Calls.Add(call);
            Debug.Log("Android: " + call);
        }
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) { } }
}
