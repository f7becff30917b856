/*
 * Drives one dealt card on the shared screen from two feeds. While FaPaiData is set, Update flies
 * the card out with a decaying speed for 0.4 s and scales it up. After that it enables the
 * Transformer, marks the card fired and, for video cards, sets up a MediaPlayer and tap toggle,
 * then clears data. While only FaPai_Internal_L is set, Update instead pins the card beside the
 * phone's edge according to its horizontal move. ShowImage loads the picture on Boot's coroutine
 * runner once the phone's picture list has loaded, and a static player lets each newly started or
 * tapped video pause the previous one.
 */
using DG.Tweening;
using RenderHeads.Media.AVProVideo;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Behaviors;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace LordeTra.Phone
{
    public class FaPaiAnimation
    {
        private RectTransform m_transform;

        private FaPaiData data;

        private FaPai_Internal_L pai_Internal_L;

        private int m_ImageId;

        public bool fired;

        private Vector2 originPos;

        private Vector2 curSpeed;

        private Transformer m_Transformer;

        /// <summary>
        /// Shared by every card: the MediaPlayer last set up or tapped, so starting another video
        /// can pause it and show its first child again.
        /// </summary>
        public static MediaPlayer s_GpuVideoPlayer = null;

        TapGesture _tapGesture;

        float movedScale;//记录移动时的originPos与手机的距离
        float curTime;//当前动画时间
        Vector2 startSpeed; //动画初始

        /// <summary>
        /// Set by TweenScale so the scale-up tween starts only once per flight, on the first Update
        /// with data.
        /// </summary>
        bool scaleTweened=false;

        /// <summary>
        /// Per-card copy of the display's material, created lazily in Update so shader values set
        /// here don't touch other cards sharing the original.
        /// </summary>
        Material material;

        bool isShowingAgain=false;
        public PhoneStateValue phoneStateValue;

        private PQVideoGUI displayUgui = null;
        private RawImage display = null;

        public bool m_IsVideo;

        private MediaPlayer videoPlayer;

        /// <summary>
        /// Held so OnDestory can stop an image load still waiting on Boot.me.
        /// </summary>
        private Coroutine showImageCoroutine;

        /// <summary>
        /// With a null RectTransform the constructor only logs and returns, so hasTarget stays
        /// false and Update does nothing. startSpeed is only computed when d is given; otherwise
        /// SetFaPaiData supplies it.
        /// </summary>
        public FaPaiAnimation(RectTransform t, FaPaiData d = null, FaPai_Internal_L _Internal_L = null)
        {
            if (t == null)
            {
                Debug.LogError("动画操作对象为空");
                return;
            }

            m_transform = t;

            data = d;

            pai_Internal_L = _Internal_L;

            if(data != null)
            {
                m_IsVideo = data.isVideo;
            }

            fired = false;

            // The starting anchored position is the origin until UpdateOriginPos replaces it.
            originPos = t.anchoredPosition;

            displayUgui = rectTransform.GetComponent<PQVideoGUI>();
            display = rectTransform.GetComponent<RawImage>();

            if (d != null)
            {
                startSpeed = data.speed_t * data.speedFactor ;              
                curTime = 0;
            }
        }

        // 派卡
        public RectTransform rectTransform
        {
            get
            {
                return m_transform;
            }
        }

        //派卡图片ID
        public int imageId
        {
            get
            {
                return m_ImageId;
            }

            set
            {
                m_ImageId = value;
            }
        }

        /// <summary>
        /// Reloads the picture only when the id changes. Data and startSpeed are always replaced,
        /// but curTime and the tween flag are not reset, so the flight keeps its current timeline.
        /// </summary>
        internal void SetFaPaiData(FaPaiData _data)
        {
            if (m_ImageId != _data.id)
            {
                m_ImageId = _data.id;
                ShowImage();
            }          

           m_IsVideo = _data.isVideo;

            this.data = _data;

            startSpeed = data.speed_t * data.speedFactor;
        }

        /// <summary>
        /// As in SetFaPaiData, a changed id triggers a reload; this data only takes effect in
        /// Update once data has been cleared.
        /// </summary>
        internal void SetFaPai_LData(FaPai_Internal_L _data)
        {
            if (m_ImageId != _data.id)
            {
                Debug.Log("图片ID  不一致");
                m_ImageId = _data.id;
                ShowImage();
            }

            pai_Internal_L = _data;
        }

        /// <summary>
        /// Ignored until FaPai_Internal_L data exists. Subtracting half the screen size turns a
        /// screen position into one centred on the screen, the same frame Update clamps against.
        /// Then y is lowered by offset times half the phone's screen height, scaled by 80.11.
        /// </summary>
        public void UpdateOriginPos(Vector2 pos)
        {
            if (pai_Internal_L != null)
            {
                originPos = pos - new Vector2(Screen.width / 2, Screen.height / 2);

                originPos.y -= pai_Internal_L.offset * phoneStateValue.screen_height_inch / 2 * PhoneStateValue.TableDPI;
            }
        }

        #region 组件
        /// <summary>
        /// Cached lazily; returns null when the card has no Transformer, in which case the flight
        /// branch never marks the card fired.
        /// </summary>
        Transformer transformer
        {
            get
            {
                if (m_Transformer == null)
                {
                    m_Transformer = rectTransform.GetComponent<Transformer>();
                }

                return m_Transformer;
            }
        }

        /// <summary>
        /// Cached lazily and null when absent; Update adds a TapGesture in that case.
        /// </summary>
        public TapGesture tapGesture
        {
            get
            {
                if (_tapGesture == null)
                {
                    _tapGesture = rectTransform.GetComponent<TapGesture>();
                }

                return _tapGesture;
            }
        }
        #endregion

        public bool hasTarget
        {
            get { return m_transform != null; }
        }

        /// <summary>
        /// 红色派卡，实际图片加载需要化2秒，（派卡位置更新速度比图片加载快）
        /// 图片加载在纯红色之前。
        /// </summary>
        /// <param name="dt"></param>
        public void Update(float dt)
        {
            //纯色  挡手指        
            if (!hasTarget)
                return;

            // Created on the first Update. It prefers PQVideoGUI over RawImage, and _Flip starts
            // at 0 until a video's first frame is ready.
            if (material == null)
            {
                if (displayUgui != null)
                {
                    material = new Material(displayUgui.material);
                    material.SetFloat("_Flip", 0f);
                    displayUgui.material = material;
                }
                else if (display != null)
                {
                    material = new Material(display.material);
                    material.SetFloat("_Flip", 0f);
                    display.material = material;
                }
            }

            if (data != null)
            {
                pai_Internal_L = null;

                // During the flight _Threshold is held at 1; the edge-pinned branch passes
                // horizontalMove instead.
                material.SetFloat("_Threshold", 1);

                if (!scaleTweened)
                {
                    TweenScale();
                }

                curTime += dt;

                // Speed decays over 0.4 s. The factor 2·e^-(t+0.02) − 0.75 is about 1.21 at t = 0
                // and about 0.56 at t = 0.4; it scales startSpeed and is applied as one Translate
                // per call.
                if (curTime < 0.4f)
                {
                    curSpeed = startSpeed * (2 * Mathf.Exp(-(curTime + 0.02f)) - 0.75f);
                    rectTransform.Translate(curSpeed, Space.Self);

                    // Keeps the card within half a screen of the centre on each axis, so it can't
                    // fly off screen.
                    Vector2 pos = rectTransform.anchoredPosition;
                    pos.x = Mathf.Clamp(pos.x, -Screen.width / 2, Screen.width / 2);
                    pos.y = Mathf.Clamp(pos.y, -Screen.height / 2, Screen.height / 2);
                    rectTransform.anchoredPosition = pos;
                }
                else
                {
                    // Runs once, because the Transformer it enables blocks re-entry. If the
                    // picture list lacks the id, this check repeats every frame until it appears.
                    if (transformer && !transformer.enabled)
                    {
                        if (phoneStateValue.picDics.ContainsKey(m_ImageId))
                        {
                            //标记为动画结束
                            fired = true;
                            transformer.enabled = true;

                            string videoName = phoneStateValue.picDics[m_ImageId].videoName;
                            if (data.isVideo && !string.IsNullOrEmpty(videoName))
                            {
                                // Pauses whichever video was current and shows its first child,
                                // before this card takes over as s_GpuVideoPlayer.
                                if (s_GpuVideoPlayer != null)
                                {
                                    s_GpuVideoPlayer.Pause();
                                    s_GpuVideoPlayer.transform.GetChild(0).gameObject.SetActive(true);
                                }

                                if (tapGesture == null)
                                {
                                    _tapGesture = rectTransform.gameObject.AddComponent<TapGesture>();
                                }

                                tapGesture.enabled = true;
                                tapGesture.Tapped += OnTap;

                                videoPlayer = rectTransform.GetComponent<MediaPlayer>();
                                if (!videoPlayer)
                                {
                                    videoPlayer = rectTransform.gameObject.AddComponent<MediaPlayer>();
                                }

                                s_GpuVideoPlayer = videoPlayer;

                                //此代码仅因为视频尚不成熟，导致必须UGUI才支持仿射变换             
                                if (display != null && displayUgui == null)
                                {
                                    // The RawImage is swapped for a PQVideoGUI that carries over
                                    // its texture and material and is bound to this card's player.
                                    Material mat = display.material;
                                    Texture tex = display.texture;

                                    Object.DestroyImmediate(display);
                                    displayUgui = rectTransform.gameObject.AddComponent<PQVideoGUI>();
                                    displayUgui._defaultTexture = tex;
                                    displayUgui.material = mat;
                                    displayUgui._mediaPlayer = videoPlayer;
                                }

                                //默认隐藏暂停按钮，点击啥视频，展示暂停按钮
                                rectTransform.GetChild(0).gameObject.SetActive(false);

                                // The video URL is built like the picture URL: phone server URL,
                                // table id, then the video name. The last argument of
                                // OpenVideoFromFile starts playback as soon as the video opens.
                                string videoPath = string.Format("{0}{1}/{2}", HttpManager.me.GetUrlById(phoneStateValue.phoneId), NetManager.me.tableId.ToString(), videoName);
                                videoPlayer.Events.AddListener(OnVideoEvent);
                                videoPlayer.OpenVideoFromFile(MediaPlayer.FileLocation.AbsolutePathOrURL, videoPath, true);
                            }

                            // Clearing data ends the flight branch. Since pai_Internal_L was
                            // cleared at its start, Update does nothing more until new
                            // FaPai_Internal_L data arrives.
                            data = null;
                        }
                    }
                }
            }
            else if (pai_Internal_L != null)
            {
                //纯色     挡手指
                transformer.enabled = false;

               // The Transformer is locked above. The card is then positioned each frame from
               // horizontalMove relative to originPos.
               material.SetFloat("_Threshold", pai_Internal_L.horizontalMove);

                Vector2 pos = originPos;

                // Positive moves are measured from the phone's right edge, others from its left.
                // For horizontalMove = 1, x = origin + half screen width + half image width, both
                // in inches × 80.11. At 0.5 the card centre sits exactly on the edge, and −0.5
                // mirrors that on the left.
                if (pai_Internal_L.horizontalMove > 0)
                {
                    pos.x += phoneStateValue.screen_width_inch / 2f * PhoneStateValue.TableDPI;
                    pos.x += (pai_Internal_L.horizontalMove - 0.5f) * phoneStateValue.image_width_inch * PhoneStateValue.TableDPI;
                }
                else
                {
                    pos.x -= phoneStateValue.screen_width_inch / 2f * PhoneStateValue.TableDPI;
                    pos.x += (pai_Internal_L.horizontalMove + 0.5f) * phoneStateValue.image_width_inch * PhoneStateValue.TableDPI;
                }

                rectTransform.anchoredPosition = pos;
            }
        }

        /// <summary>
        /// When the first video frame is ready, _Flip on the card's material goes from 0 to 1.
        /// </summary>
        public void OnVideoEvent(MediaPlayer mp, MediaPlayerEvent.EventType et, ErrorCode er)
        {
            if ((et == MediaPlayerEvent.EventType.FirstFrameReady) && (displayUgui != null))
            {
                displayUgui.material.SetFloat("_Flip", 1);
            }
        }

        /// <summary>
        /// Tapping pauses any other current video, then toggles this one; the first child is shown
        /// while paused and hidden while playing. A player that is neither playing nor paused, such
        /// as one still opening, is left as is but still becomes current.
        /// </summary>
        void OnTap(object sender, System.EventArgs e)
        {
            if (videoPlayer)
            {
                //点击暂停正在播放的视频
                if (s_GpuVideoPlayer != null && s_GpuVideoPlayer != videoPlayer)
                {
                    s_GpuVideoPlayer.transform.GetChild(0).gameObject.SetActive(true);
                    s_GpuVideoPlayer.Pause();
                }

                //点击开始视频
                if (videoPlayer.Control.IsPlaying())
                {
                    videoPlayer.transform.GetChild(0).gameObject.SetActive(true);
                    videoPlayer.Pause();
                }
                else if (videoPlayer.Control.IsPaused())
                {
                    videoPlayer.transform.GetChild(0).gameObject.SetActive(false);
                    videoPlayer.Play();
                }


                s_GpuVideoPlayer = videoPlayer;
            }
        }

        #region 动画

        /// <summary>
        /// Grows the card to 4× over 0.4 s, matching the flight window in Update.
        /// </summary>
        public void TweenScale()
        {
            scaleTweened = true;
            m_transform.DOScale(4f, 0.4f);
        }

        #endregion


        /// <summary>
        /// Releases the player and tap handler and stops any pending image load before the card
        /// object goes. With is_fapai_end the object is destroyed at once; otherwise it shrinks to
        /// zero over 0.2 s and is destroyed when that tween completes.
        /// </summary>
        public void OnDestory(bool is_fapai_end = false)
        {

            if (videoPlayer)
            {
                videoPlayer.Stop();
                videoPlayer.Events.RemoveAllListeners();
            }

            if (_tapGesture != null)
            {
                _tapGesture.Tapped -= OnTap;
            }

            if (rectTransform!=null)
            {
                if (showImageCoroutine != null)
                    Boot.me.StopCoroutine(showImageCoroutine);
                if (!is_fapai_end) //转场，已经不再需要该派卡响应界面，让其一直跌落
                    m_transform.DOScale(0f, 0.2f).OnComplete(() => GameObject.DestroyImmediate(rectTransform.gameObject));
                else
                    GameObject.DestroyImmediate(rectTransform.gameObject);
            }
        }

        public void PhoneMoved()
        {
        }

       public void PhoneShowAgain()
        {
        }

        #region 派卡同步偏移

        /// <summary>
        /// Offsets arrive as strings in inches, and float.Parse throws on text that isn't a number.
        /// The result is added to the current position, so each message moves the card by a delta.
        /// </summary>
        public void SynByPhone(P2T_SynImage p2T_SynImage)
        {
            float horizontal_inch = float.Parse(p2T_SynImage.x_offset);
            float vertical_inch = float.Parse(p2T_SynImage.y_offset);
            var offset = new Vector2(horizontal_inch * PhoneStateValue.TableDPI, vertical_inch * PhoneStateValue.TableDPI);
            rectTransform.anchoredPosition += offset;
        }

        #endregion

        #region 派卡资源加载

        /// <summary>
        /// Sets a placeholder size before the real picture arrives: 2.31 × 80.11 ≈ 185.05 wide and
        /// 185.05 ÷ (1920/1080) ≈ 104.09 high.
        /// </summary>
        public void ShowImage()
        {
            float aspect = 1920f / 1080f;
            float width = 2.31f * PhoneStateValue.TableDPI;
            rectTransform.sizeDelta = new Vector2(width, width / aspect);

            showImageCoroutine = Boot.me.StartCoroutine(Cor_ShowImage());
        }

        /// <summary>
        /// Polls once per frame until the phone's picture list has finished loading; an id not in
        /// the list leaves the placeholder size. The picture is fetched with WWW from the phone
        /// server URL, table id and file name.
        /// </summary>
        IEnumerator Cor_ShowImage()
        {
            while (phoneStateValue.loadPicState != PhoneStateValue.LoadPictureState.End)
            {
                yield return new WaitForEndOfFrame();
            }

            if (phoneStateValue.picDics.ContainsKey(m_ImageId))
            {
                string imageName = phoneStateValue.picDics[m_ImageId].name;

                string path = string.Format("{0}{1}/{2}", HttpManager.me.GetUrlById(phoneStateValue.phoneId), NetManager.me.tableId.ToString(), imageName);
                Debug.LogError("读取文件路径： id: " + m_ImageId + path);
                WWW www = new WWW(path);

                yield return www;

                if (displayUgui != null)
                {
                    displayUgui._defaultTexture = www.texture;
                    // Height follows the texture's aspect ratio at the configured image width. An
                    // 800×600 picture at 3 inches gives 240.33 wide and 180.25 high.
                    float aspect = (displayUgui._defaultTexture.width * 1f / displayUgui._defaultTexture.height);
                    float width = phoneStateValue.image_width_inch * PhoneStateValue.TableDPI;
                    rectTransform.sizeDelta = new Vector2(width, width / aspect );
                }
                else if (display != null)
                {
                    display.texture = www.texture;
                    float aspect = (display.texture.width * 1f / display.texture.height);
                    float width = phoneStateValue.image_width_inch * PhoneStateValue.TableDPI;
                    rectTransform.sizeDelta = new Vector2(width, width / aspect);
                }
            }
        }

        #endregion
    }
}
