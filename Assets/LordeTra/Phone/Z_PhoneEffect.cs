/*
 * One PhoneEffect look, chosen by RippleEffect when showPhoneStyle is Zou. Entering resizes the
 * panel, hides the background and restarts the animator; ShowBackground fades the background in,
 * and exiting fades it out.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LordeTra.Phone
{
	public class Z_PhoneEffect : MonoBehaviour, PhoneEffect
	{

		public Image background;
		[SerializeField]
		private PhoneEffectStyle style;

        public Animator animator;

		/// <summary>
		/// Sets entry_switch to 1, then restarts the "start" state on layer 0 from time zero, with
		/// the background hidden until ShowBackground is called.
		/// </summary>
		public void Effect_Enter()
		{
			(transform as RectTransform).sizeDelta = new Vector2(800, 800);
			background.gameObject.SetActive(false);
			animator.SetInteger("entry_switch", 1);
			animator.PlayInFixedTime("start", 0, 0f);
		}

		public void ShowBackground()
		{
			background.gameObject.SetActive(true);
			background.canvasRenderer.SetAlpha(0);
			// Alpha is set to 0 first so the 0.6 s fade always starts from transparent, and true
			// makes the fade ignore the time scale.
			background.CrossFadeAlpha(1, 0.6f, true);
		}

		/// <summary>
		/// 退出
		/// </summary>
		public void Effect_Exit()
		{
			// Only fades the background to transparent over 0.2 s; the background object stays
			// active.
			background.CrossFadeAlpha(0, 0.2f, true);
		}

		public void Effect_Update()
		{
		}

		public PhoneEffectStyle GetPhoneEffectStyle()
		{
			return this.style;
		}
	}

}
