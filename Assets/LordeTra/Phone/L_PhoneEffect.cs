/*
 * Runs a full-screen "phone entered" effect and implements PhoneEffect. Effect_Enter hides the
 * first canvas of OceanMainCamera and the player UI, resizes this rect to 1080x1080, forces the
 * animator into l_mobileglow and shows the background objects with the Image still turned off.
 * ShowBackGroundTween later makes that Image visible and plays its Animation. ShowVideo sets
 * playball and starts line syncing through FaPaiMgr. Effect_Exit restores the canvas and hides the
 * pieces again.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using LordeTra;
namespace LordeTra.Phone
{
    public class L_PhoneEffect : MonoBehaviour, PhoneEffect
    {
        public void Effect_Enter()
        {
            // The first canvas stays hidden for the whole effect, and only Effect_Exit turns it
            // back on.
            OceanMainCamera._instace.allCanvas[0].gameObject.SetActive(false);
            avPlayerUI.gameObject.SetActive(false);
            backgroundTopBot.SetActive(false);
            background.gameObject.SetActive(false);

            // The cast assumes this component sits on a UI object; on a plain Transform rect would
            // be null and the next line would throw.
            RectTransform rect = transform as RectTransform;
            rect.sizeDelta = new Vector2(1080, 1080);

            Debug.Log("进入特效 L");
            // The parameters are set before the state is forced, so the animator starts
            // l_mobileglow at time 0 on layer 0 with playball off. ShowVideo switches playball on
            // later.
            animator.SetInteger("entry_switch", 2);
            animator.SetBool("playball", false);
            animator.PlayInFixedTime("l_mobileglow", 0, 0f);
            // The background objects become active here, but the Image stays invisible until
            // ShowBackGroundTween enables it.
            ShowBackgroundTopBotTween();
        }

        public void ShowBackgroundTopBotTween()
        {
            // The ripple is optional: if no RippleEffect instance exists, the step is skipped.
            if (RippleEffect.me != null)
            {
                RippleEffect.me.StartAnimationEnd(true);
            }
            // The Image component is turned off while its GameObject is turned on, so the object
            // is live but draws nothing yet.
            background.enabled = false;
            backgroundTopBot.gameObject.SetActive(true);
            background.gameObject.SetActive(true);
        }

        public void Effect_Exit()
        {
            Debug.Log("退出特效");
            OceanMainCamera._instace.allCanvas[0].gameObject.SetActive(true);
            // avPlayerUI stays hidden on exit as well as on enter, and only the first canvas is
            // restored.
            avPlayerUI.gameObject.SetActive(false);
            backgroundTopBot.SetActive(false);
            background.gameObject.SetActive(false);
        }

        public void ShowBackGroundTween()
        {
            background.enabled = true;
            // The background object needs an Animation component here, because a missing one makes
            // GetComponent return null and the Play call throw.
            background.GetComponent<Animation>().Play();
        }
        public void Effect_Update()
        {

        }
        /// <summary>
        /// Starts the dark-line sync at once and the highlight-line sync lineSynTime seconds later
        /// through DelayHighLineSyn.
        /// </summary>
        public void ShowVideo()
        {
            animator.SetBool("playball", true);
            Debug.Log("播放视频");
            synDarkLine = false;
            Debug.Log("可以同步暗线和亮线");
            FaPaiMgr.me.DODarkLineSyn();
            StartCoroutine(DelayHighLineSyn());
        }
        public Image background;
        public GameObject backgroundTopBot;
        public RectTransform avPlayerUI;
        private bool synDarkLine = false;
        [SerializeField]
        private PhoneEffectStyle style;
        /// <summary>
        /// Its signature fits VideoPlayer.prepareCompleted. It runs the same dark-then-highlight
        /// sync as ShowVideo but leaves the animator alone.
        /// </summary>
        private void VideoPlayer_prepareCompleted1(VideoPlayer source)
        {
            Debug.Log("可以同步暗线和亮线");
            FaPaiMgr.me.DODarkLineSyn();
            StartCoroutine(DelayHighLineSyn());
        }
        /// <summary>
        /// The coroutine runs on this component, so deactivating its GameObject before lineSynTime
        /// has passed stops it and DOHighLineSyn is never called.
        /// </summary>
        private IEnumerator DelayHighLineSyn()
        {
            yield return new WaitForSeconds(lineSynTime);
            FaPaiMgr.me.DOHighLineSyn();
        }
        /// <summary>
        /// Returns the style assigned in the inspector.
        /// </summary>
        public PhoneEffectStyle GetPhoneEffectStyle()
        {
            return style;
        }
        public Animator animator;
        /// <summary>
        /// The delay in seconds between the dark-line sync and the highlight-line sync.
        /// </summary>
        public float lineSynTime = 4.125f;
    }
}
