/*
 * Drives the on-screen marker for a phone placed on the table. UpdatePhoneWithRipple moves the
 * marker to pos on every call. After the touch has been held for touchDelayTime, it activates the
 * object, gathers every LineRenderEffect, sets them up and calls the effect's Effect_Enter; when
 * playing turns false, it destroys those lines and hides the object. UpdatePhone must be called
 * each frame: it advances the hold timer, keeps the QR code's visibility in line with qrcodeStatus
 * and, while showing, redraws each line from this marker.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using LordeTra;
using ZXing;


namespace LordeTra.Phone
{
    public class PhoneManager : MonoBehaviour
    {
        public Color lineColor;
        public float lineWidth = 0;
        private bool showing = false;
        private List<LineRenderEffect> lineRenderEffects;
        public RectTransform rectTransform;
        public float itemInternal = 120;
        public float itemHight = 400;
        public float beizerHeight = 20;
        public int cellSize = 321;
        Dictionary<int, Vector2> cellNet;
        public Vector2Int phoneSize = new Vector2Int(220, 180);
        List<int> keys;
        private BoxCollider2D boxCollider;
        public RectTransform canvasRect;
        public RectTransform qrCode;
        bool qrcodeStatus = true;
        public float touchDelayTime = 0.8f;
        public float curTouchDelayed;
        private bool delayChecked = false;
        public Texture2D[] specialTexs;
        public bool showeffect
        {
            get { return showing; }
        }

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            boxCollider = GetComponent<BoxCollider2D>();
            cellNet = new Dictionary<int, Vector2>();
            // For example, at 1920×1080 with cellSize 321, xNum = 4 and yNum = 2. That gives keys
            // 5, 9 and 13, and key 5 sits at (501.5, 491.5).
            int xNum = Screen.width / cellSize - 1;
            int yNum = Screen.height / cellSize - 1;
            keys = new List<int>();
            for (int i = 1; i < xNum; i++)
            {
                for (int j = 1; j < yNum; j++)
                {
                    int key = i * xNum + j;
                    Vector2 pos = new Vector2((i + 0.5f) * cellSize + 20, (j + 0.5f) * cellSize + 10);
                    cellNet.Add(key, pos);
                    keys.Add(key);
                }
            }
            qrcodeStatus = true;
            curTouchDelayed = 0;
        }
        bool startShowing = false;
        bool netControllStatus = false;
        public void SetShowEffectStatusByNet(bool status)
        {
            netControllStatus = status;
        }
        public void SetQrCodeStatusByNet(bool status)
        {
            qrcodeStatus = status;
        }

        public void StartAnimationEnd()
        {

            if (RippleEffect.me != null)
            {
                RippleEffect.me.StartAnimationEnd(true);
            }
        }
        void ShowEffect()
        {
            

        }

        public void UpdatePhone(float dt)
        {
            // The timer runs only after a hold has started and stops at touchDelayTime.
            if (delayChecked && curTouchDelayed < touchDelayTime)
            {
                curTouchDelayed += dt;
            }
            // The QR code is toggled only when its state differs from qrcodeStatus, which
            // SetQrCodeStatusByNet sets.
            if (qrcodeStatus != qrCode.gameObject.activeSelf)
            {
                qrCode.gameObject.SetActive(qrcodeStatus);
            }
            if (!showing) return;

            // Lines are rebuilt only while the V key is held or the network flag is on. Otherwise
            // they keep their last shape.
            if (Input.GetKey(KeyCode.V) || netControllStatus )
            {
                if (lineRenderEffects != null)
                {
                    foreach (LineRenderEffect lineRenderEffect in lineRenderEffects)
                    {

                        // The four points form one arch. It leaves the marker, rises by
                        // beizerHeight, runs across at that height above the line's x and ends at
                        // the line's rect.
                        lineRenderEffect.controlPoints = new Vector3[]{
                        transform.position,
                        transform.position + new Vector3(0f, beizerHeight, 0f),
					    new Vector3(lineRenderEffect.rectTransform.position.x, transform.position.y + beizerHeight, transform.position.z),
					    (lineRenderEffect.rectTransform.position)
                        };

                        lineRenderEffect.UpdateLineRender();
                    }
                }
            }

        }


        public void UpdatePhoneWithRipple(Vector2 pos, bool playing, PhoneEffect effect = null)
        {


            // The position follows pos even during the hold delay, before the marker is shown.
            rectTransform.anchoredPosition = pos;

            if (playing && !gameObject.activeSelf)
            {
                // The first call of a hold resets the timer, and UpdatePhone advances it. With the
                // default 0.8 s, calls return early until 0.8 s of frame time has passed.
                if (!delayChecked)
                {
                    delayChecked = true;
                    curTouchDelayed = 0;
                }
                if (curTouchDelayed < touchDelayTime)
                {
                    return;
                }
                rectTransform.anchoredPosition = pos;
                showing = true;
                gameObject.SetActive(true);
                // FindObjectsOfType returns every active LineRenderEffect in the scene, not only
                // those under this object.
                lineRenderEffects = new List<LineRenderEffect>(FindObjectsOfType<LineRenderEffect>());
                foreach (LineRenderEffect lineRenderEffect in lineRenderEffects)
                {
                    lineRenderEffect.InitPhase();
                    lineRenderEffect.SetColor(lineColor);
                    lineRenderEffect.SetWidth(lineWidth);
                }
                if (effect != null)
                {
                    effect.Effect_Enter();
                }
            }

            // Destroying the line objects means the next show picks up only LineRenderEffect
            // objects that exist at that point.
            if (!playing && gameObject.activeSelf)
            {

                showing = false;
                delayChecked = false;

                if (lineRenderEffects != null)
                {
                    for (int i = lineRenderEffects.Count - 1; i >= 0; i--)
                    {
                        DestroyImmediate(lineRenderEffects[i].gameObject);
                    }
                    lineRenderEffects.Clear();
                }
                else
                {
                    lineRenderEffects = new List<LineRenderEffect>();
                }
                gameObject.SetActive(false);
                startShowing = false;
            }
            else if (!playing)
            {
                // Lifted before the hold delay passed: the next placement waits the whole delay.
                delayChecked = false;
            }
        }
    }
}
