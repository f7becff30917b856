/*
 * Turns the main camera's image into a freezing effect and freezes the ocean and ships once it
 * completes. PlayHockey only works from the Before stage: it lowers resolution through
 * FrameStateMgr, hides the first canvas, renders one frame into rt and enters Icing. While icing,
 * OnRenderImage raises the outer and then the inner shader threshold. When both reach 1 it pauses
 * the ships, hides the ocean, shows rt in a RawImage and disables itself. StopHockey reverses
 * these steps and returns to Before.
 */
using UnityEngine;
using UnityEngine.UI;
using LordeTra;
public class IceEffect : MonoBehaviour {

	public Material iceMat;

	IceStage m_IceStage;

	public enum IceStage
	{
		Before,
		Icing,
		Iced
	}

	[Range(0, 1)]
	float iceAniThreshold;
	float inerIceAniThreshold;

	public float _MainTexPower;

	public GameObject image;
	public float icingSpeed=0.1f;
	public RawImage iceEffect;

	public RenderTexture rt;
	public Material iceNoPost;

	float ice_time;
	bool animationed;
	// Use this for initialization
	void Start () {
		if (SystemInfo.supportsImageEffects) {

		} else {
			this.enabled = false;
		}
	}


	public void PlayHockey()
	{
		if (m_IceStage != IceStage.Before) {
			return;
		}

		FrameStateMgr._Instance.LowResF();
		// The component must be enabled for OnRenderImage to be called.
		enabled = true;

		OceanMainCamera._instace.allCanvas[0].gameObject.SetActive(false);

		ice_time = Time.realtimeSinceStartup;

		//update once to get an background image
		Camera.main.targetTexture = rt;
		RenderTexture.active = rt;
		Camera.main.Render();
		if (RenderTexture.active != null) {
			Debug.Log(RenderTexture.active.name);
		}

		m_IceStage = IceStage.Icing;
        iceAniThreshold = 0;
        inerIceAniThreshold = 0f;
		if (image) {
			image.SetActive(false);
		}



		RenderTexture.active = null;
		Camera.main.targetTexture = null;
	}

	public void StopHockey()
	{
		if (m_IceStage == IceStage.Before)
		{
			return;
		}

		FrameStateMgr._Instance.HighResF();
		if (OceanMainCamera._instace.allCanvas != null) {
			if (OceanMainCamera._instace.allCanvas.Length > 0) {
				if (OceanMainCamera._instace.allCanvas[0]) {
					OceanMainCamera._instace.allCanvas[0].gameObject.SetActive(true);
				}
			}
		}
		m_IceStage = IceStage.Before;
		//recover
		RestartOceanAndShip();


		if (image) {
			image.SetActive(false);
		}
		this.enabled = false;
		iceEffect.gameObject.SetActive(false);
    }

	void OnDestroy()
	{
		m_IceStage = IceStage.Before;
	}

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
        if (iceMat)
        {
			if (m_IceStage == IceStage.Icing)
            {
                if (image)
                {
                    if (!image.gameObject.activeSelf)
                    {
                        image.SetActive(true);
                    }
                }
                // The outer threshold grows by icingSpeed per second: at the default 0.1 it
                // reaches 1 in about 10 s. The inner one then grows five times faster, taking
                // about 2 s more.
                iceAniThreshold += Time.deltaTime * icingSpeed;
                if (iceAniThreshold >= 1)
                {
                    iceAniThreshold = 1;
                    inerIceAniThreshold += Time.deltaTime * icingSpeed*5;
                    if (inerIceAniThreshold >= 1)
                    {
						Debug.Log("结冰时间： "+(Time.realtimeSinceStartup - ice_time));
						inerIceAniThreshold = 1;
                        m_IceStage = IceStage.Iced;
                        StopOceanAndShip();
                        iceEffect.texture = rt;
						iceEffect.gameObject.SetActive(true);
                    }
                }
                iceMat.SetFloat("_AnimationThreshold", iceAniThreshold);
                iceMat.SetFloat("_InerAnimationThreshold", inerIceAniThreshold);
            }

            iceMat.SetFloat("_MainTexPower", _MainTexPower);
            Graphics.Blit(source, destination, iceMat);
            // The processed frame is also copied into rt through iceNoPost, so rt keeps the latest
            // iced frame that iceEffect later shows.
            Graphics.Blit(destination, rt, iceNoPost);
        }
    }

	void StopOceanAndShip()
	{
		ShipController[] ships = FindObjectsOfType<ShipController>();
		if (ships != null)
		{
			foreach (var item in ships)
			{
				if (item.shipTarget != null)
				{
					item.shipTarget.Pause();
				}
			}
		}
		if (Ocean.Singleton)
		{
			if (Ocean.Singleton.material)
			{
				Ocean.Singleton.material.SetInt("_UpdateBumpUV", 0);
			}
			Ocean.Singleton.gameObject.SetActive(false);
		}

		// Disabling stops further OnRenderImage calls, so rt keeps its final frame.
		this.enabled = false;
    }

	void RestartOceanAndShip()
	{
		ShipController[] ships = FindObjectsOfType<ShipController>();
		if (ships != null)
		{
			foreach (var item in ships)
			{
				if (item.shipTarget != null)
				{
					item.shipTarget.Restart();
				}
			}
		}
		if (Ocean.Singleton)
		{
			if (Ocean.Singleton.material)
			{
				Ocean.Singleton.material.SetInt("_UpdateBumpUV", 1);
			}
			Ocean.Singleton.gameObject.SetActive(true);
		}

	}

}
