/*
 * Once per second of real time, measures frames per second and milliseconds per frame, shows them
 * in a GUIText it creates on the first report, and copies the text into LogShow.log.
 */
using UnityEngine;
namespace LordeTra
{
    public class ShowFps : MonoBehaviour
    {
        private GUIText gui = null;
        private float UpdateInterval = 1;
        private double LastUpdateTime = 0;
        private int frames = 0;
        private float Framesavtick = 0;
        private float Framesav = 0;
        public static string _text;

        // Use this for initialization
        void Start()
        {
            LastUpdateTime = Time.realtimeSinceStartup;
            frames = 0;
            Framesav = 0;
            _text = " ";
            // Also keeps the device screen from sleeping.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }

        void OnDisable()
        {
            if (gui)
            {
                // Destroying the display here means re-enabling recreates it on the next report.
                DestroyImmediate(gui.gameObject);
            }
        }

        void Update()
        {
            ++frames;
            float timeNow = Time.realtimeSinceStartup;
            if (timeNow > LastUpdateTime + UpdateInterval)
            {
                if (!gui)
                {
                    GameObject go = new GameObject("FPS Display");
                    go.transform.position = Vector3.zero;
                    gui = go.AddComponent<GUIText>();
                    gui.pixelOffset = new Vector2(Screen.width* 0.5f, 50);
                    gui.fontSize = 50;
                }
                // With 61 frames over 1.02 s: fps = 59 after truncation, ms = 1000/59 ≈ 16.9, shown
                // as "16.9ms  59.00FPS".
                int fps = (int)(frames / (timeNow - LastUpdateTime));                
                // Max guards the division when fps truncates to 0.
                float ms = 1000.0f / Mathf.Max(fps, 0.00001f);

                gui.text = ms.ToString("f1") + "ms  " + fps.ToString("f2") + "FPS";

                frames = 0;
                LastUpdateTime = timeNow;

                LogShow.log = gui.text;
                
            }
        }
    }
}
