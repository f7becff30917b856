/*
 * Counts frames each Update and, after each second of unscaled time, shows milliseconds per frame
 * and frames per second in a text object it creates on first use and destroys on disable.
 */
using UnityEngine;
using System;

[Serializable]
public class ShowFps : MonoBehaviour {
	private GUIText gui;
	private float updateInterval = 1.0F;
	private double lastInterval;
	private int frames = 0;
	private int framesavtick = 0;
	private float framesav = 0;
	public virtual void Start () {
		{
			lastInterval = Time.realtimeSinceStartup;
			frames = 0;
			framesav = 0;
			Screen.sleepTimeout = -1;
		}
	}
	public virtual void OnDisable () {
		{
			if (gui != null) {
				UnityEngine.Object.DestroyImmediate(gui.gameObject);
			}
		}
	}
	public virtual void Update () {
		{
			frames++;
			float now = Time.realtimeSinceStartup;
			// Real time since startup ignores time scale, so the readout stays correct when the
			// game is paused or slowed.
			if (now > lastInterval + updateInterval) {
				if (gui == null) {
					GameObject go = new GameObject("FPS Display", typeof(GUIText));
					go.transform.position = new Vector3(0, 0, 0);
					gui = go.GetComponent<GUIText>();
					gui.fontSize = 30;
					gui.pixelOffset = new Vector2(100, 100);
				}
				float fps = (float)(frames / (now - lastInterval));
				// At 60 fps this gives 16.7 ms; the floor keeps the division finite.
				float ms = 1000 / Mathf.Max(fps, 0.00001F);
				framesavtick++;
				framesav += fps;
				float fpsav = (framesav / framesavtick);
				gui.text = ms.ToString("f1") + "ms " + fps.ToString("f2");
				frames = 0;
				lastInterval = now;
			}
		}
	}
	public virtual void Main () {
	}
}
