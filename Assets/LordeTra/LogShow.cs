/*
 * Shows the static log string on screen through a GUIText created at run time and refreshed every
 * frame; ShowFps is one writer of that string.
 */
using UnityEngine;

namespace LordeTra
{
    /// <summary>
    /// 运行时显示Log
    /// 
    /// </summary>
    public class LogShow : MonoBehaviour {
        
        //是否进行了实例化
        public static bool m_instance = false;
        //显示Log的GUIText
        GUIText gui = null;
        
        /// <summary>
        /// 打开Log显示功能
        /// 
        /// 使用方法 在脚本开始的位置调用此句。
        /// </summary>
        public static void InstanceThis()
        {
            // The static flag keeps repeated calls to one display object; it is never reset, even
            // if that object is destroyed.
            if (!m_instance)
            {
                GameObject logObject = new GameObject("LogShow");
                logObject.transform.position = Vector3.zero;

                LogShow logShow = logObject.AddComponent<LogShow>();
                logShow.gui = logObject.AddComponent<GUIText>();
                // Pins the text near the top left: 10 px in, at 90% of the screen height taken at
                // creation.
                logShow.gui.pixelOffset = new Vector2(10, Screen.height * 0.9f);
                logShow.gui.fontSize = 30;
                logShow.gui.color = new Color(0, 0, 0, 1);

                m_instance = true;
            }
        }
        
        public static string log =string.Empty;
        // Use this for initialization
        void Start()
        {
            DontDestroyOnLoad(gameObject);
        }

        void OnDisable()
        {
            if (gui)
            {
                
            }
        }

        void Update()
        {
            if(gui)
            {
                gui.text = log;
            }
        }
    }
}
