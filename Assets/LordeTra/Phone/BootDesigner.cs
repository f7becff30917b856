/*
 * Lighter start-up component: it connects to the content server after a 1.5-second delay, advances
 * networking every frame and closes the connection when destroyed. Unlike Boot, it does not wait
 * for a connection callback before calling Update.
 */
using System.Collections;
using UnityEngine;

namespace LordeTra.Phone
{
    public class BootDesigner : MonoBehaviour
    {
        private static BootDesigner m_me;

        public string ip = "203.0.113.10";
        public int port = 3392;

        private bool toggle = true;

        public static BootDesigner me
        {
            get { return m_me; }
        }

        // Use this for initialization
        void Awake()
        {
            m_me = this;

            StartCoroutine(NetInit());
        }

        private IEnumerator NetInit()
        {
            yield return new WaitForSeconds(1.5f);

            NetManager.me.InitNetwork(ip, port, null);
        }

        // Update is called once per frame
        void Update()
        {
            NetManager.me.Update(Time.deltaTime);
        }

        void OnDestroy()
        {
            NetManager.me.Close();
        }
    }
}
