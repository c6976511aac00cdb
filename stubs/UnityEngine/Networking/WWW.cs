// Stand-in for the Unity engine's WWW (UnityEngine): the old download class, over the UnityWebRequest stand-in's
// real I/O (files at once, http(s):// on a task); yieldable until done.
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest m_Request;

        public WWW(string url)
        {
            m_Request = UnityWebRequest.Get(url);
            m_Request.Send();
        }

        public bool isDone => m_Request.isDone;
        public string error => m_Request.isDone ? m_Request.error : null;
        public byte[] bytes => m_Request.isDone ? m_Request.downloadHandler.data ?? new byte[0] : new byte[0];
        public string text => m_Request.isDone ? m_Request.downloadHandler.text ?? "" : "";
        public override bool keepWaiting => !m_Request.isDone;
    }
}
